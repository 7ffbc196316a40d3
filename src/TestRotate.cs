/*
 * Spins the object about z at 90 degrees per second times speed. With TimeLimit at 0 or above, it
 * turns itself off once that many seconds have passed, counted from each enable.
 */
using UnityEngine;

public class TestRotate : MonoBehaviour
{
    public float speed = 1f;
    public float TimeLimit = -1;
    float time;

    Transform trans;

    private void OnEnable()
    {
        time = 0;
    }

    void Start()
    {
        trans = transform;
    }

    private void Update()
    {
        if(!enabled || !gameObject.activeSelf)
        {
            return;
        }
        time += Time.deltaTime;
        trans.rotation = Quaternion.Euler(0, 0, trans.rotation.eulerAngles.z + Time.deltaTime * 90 * speed);

        // The default of -1 means there is no limit.
        if(TimeLimit > -1 && time > TimeLimit)
        {
            enabled = false;
        }
    }
}
