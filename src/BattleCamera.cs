/*
 * Makes the camera trail the object tagged Player. Each physics step it eases toward a point 1.3
 * units below the player and keeps z at -10. It can be paused through enabled and snapped to a
 * fixed start spot.
 */
using UnityEngine;

public class BattleCamera : MonoBehaviour
{

    GameObject Player;
    Transform trans;
    private Vector2 velocity = Vector2.zero;

    private void Awake()
    {
        trans = transform;
        Player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    private void FixedUpdate()
    {
        var targetPos = Player.transform.position - new Vector3(0, 1.3f);
        Vector2 outp = Vector2.SmoothDamp(transform.position, targetPos, ref velocity, 0.2f, 8);
        // SmoothDamp works only on x and y, with 0.2 s smooth time and a top speed of 8. The
        // velocity field must persist between calls so the damping carries over.
        trans.position = new Vector3(outp.x, outp.y, -10);
    }

    public void StopFollowing(bool var)
    {
        enabled = var;
    }

    public void OnStageStart()
    {
        trans.position = new Vector3(0, -1.3f, -10);
    }
}
