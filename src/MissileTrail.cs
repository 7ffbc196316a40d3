/*
 * Keeps a trail object matched to its missile's position and rotation, and destroys the trail once
 * the missile is destroyed or deactivated.
 */
using UnityEngine;

public class MissileTrail : MonoBehaviour
{
    public GameObject MissleObj;
    private void Update()
    {
        if(MissleObj == null || !MissleObj.activeSelf)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = MissleObj.transform.position;
        transform.rotation = MissleObj.transform.rotation;
    }
}
