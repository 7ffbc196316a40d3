/*
 * Moves a dropped item. On enable it picks a random direction and drifts outward, slowing over 0.3
 * s with its collider off. After that it turns the collider on and heads for the player each
 * frame. Its speed rises by 10 per second until it reaches or passes maxSpeed.
 */
using UnityEngine;

public class DropThingMove : MonoBehaviour
{
    public float maxSpeed;
    private float speed = 5;
    private Vector3 currentVector;
    private Vector3 FirstVector;

    [SerializeField]private CircleCollider2D CC2;
    private Transform player;
    private Transform trans;
    private float stopTime;

   
    private void Start()
    {
        trans = transform;
        player = GetComponent<CatchPlayer>().player.transform;
        
    }

    private void Update()
    {
        trans.position += currentVector * Time.deltaTime * speed;

        if (stopTime < 0.3f)
        {
            stopTime += Time.deltaTime;
            // The factor (0.3 - stopTime) * 2 fades from 0.6 down to 0 over the outward burst.
            currentVector = FirstVector * (0.3f - stopTime) * 2;
        }
        else
        {
            CC2.enabled = true;
            currentVector = (player.position - trans.position).normalized;
        }

        if (speed < maxSpeed)
        {
            speed += Time.deltaTime * 10;
        }
    }

    /// <summary>
    /// Resetting here lets a pooled instance replay its burst each time it is reused.
    /// </summary>
    private void OnEnable()
    {
        speed = 5;
        CC2.enabled = false;
        float angle = Random.Range(0, 360) * Mathf.Deg2Rad;
        FirstVector = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        stopTime = 0;
    }
}
