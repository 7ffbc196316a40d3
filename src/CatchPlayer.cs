using UnityEngine;

/// <summary>
/// Only holds a reference. Nothing shown here reads it.
/// </summary>
public class CatchPlayer : MonoBehaviour
{
    public GameObject player;
}
