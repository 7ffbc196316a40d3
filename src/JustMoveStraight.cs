/*
 * Moves its transform by direction each second in world space, independent of frame rate.
 */
using UnityEngine;

public class JustMoveStraight : MonoBehaviour {

    [SerializeField]
    Vector3 direction;

    Transform trans;

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        trans.position += direction * Time.deltaTime;
    }
}
