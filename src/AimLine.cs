/*
 * Each frame turns this object about z at aimAngleSpeed degrees per second, picking the direction
 * from the cross product of its aim and the direction to the Player.
 */
using UnityEngine;

public class AimLine : MonoBehaviour
{
    public float aimAngleSpeed;

    private Transform player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        float angle = transform.rotation.eulerAngles.z;

        Vector3 aimdirection = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
        Vector3 targetDirection = (player.transform.position - transform.position).normalized;

        Vector3 cross = Vector3.Cross(aimdirection, targetDirection);
        
        // Stops turning once the cross product's z is tiny, meaning the two directions are nearly
        // parallel or opposite.
        if (Mathf.Abs(cross.z) > 0.01f)
        {
            float newAngle = angle + aimAngleSpeed * Time.deltaTime * (cross.z > 0 ? -1 : 1);
            transform.rotation = Quaternion.Euler(0, 0, newAngle);
        }
    }
}
