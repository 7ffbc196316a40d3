/*
 * Moves this bat along a ping-pong path from its start point, with x sweeping 0 to 2 units and y
 * sweeping 0 to 1.2 units.
 */
using UnityEngine;

public class Bat : MonoBehaviour, IEnemyAction
{
    private Animator animator;
    private Transform trans;
    private Vector3 startPosi;
    private float time;
    void Start()
    {
        trans = transform;
        startPosi = trans.position;
        animator = GetComponent<Animator>();
        // A random phase, so bats that spawn together don't move in step.
        time = Random.Range(0f, 1f);
    }

    private void Update()
    {
        trans.position = new Vector3(Mathf.PingPong(Time.time + time, 1), Mathf.PingPong(Time.time + time, 0.6f)) * 2 + startPosi;
    }

    public void EAttack()
    {
        
    }

    public void EOnDamanged()
    {
        
    }
}
