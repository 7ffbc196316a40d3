/*
 * Falls with speed growing by accel each frame, adding each step to distance and stopping once
 * distance reaches 10.
 */
using UnityEngine;

public class FreeFall : MonoBehaviour
{
    public float accel = 1;
    [SerializeField] float distance = 10;
    float speed = 0;
    void Update()
    {
        if (distance < 10)
        {
            speed += accel;
            transform.position += new Vector3(0, -speed);
            distance += speed;
        }
    }
}
