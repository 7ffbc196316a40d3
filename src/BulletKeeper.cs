/*
 * When enabled, detaches and activates each Transform in its hierarchy, including inactive ones,
 * except ArrowParent, then deactivates this object.
 */
using UnityEngine;

public class BulletKeeper : MonoBehaviour
{
    void OnEnable()
    {
        foreach(var obj in transform.GetComponentsInChildren<Transform>(true))
        {
            if (obj.gameObject.name == "ArrowParent") continue;

            obj.SetParent(null);
            obj.gameObject.SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
