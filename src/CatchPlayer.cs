using UnityEngine;

/// <summary>
/// The player that a dropped item homes on (DropThingMove); PoolParent and EnemyManager set it.
/// </summary>
public class CatchPlayer : MonoBehaviour
{
    public GameObject player;
}
