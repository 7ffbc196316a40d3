/*
 * Steers a homing missile. BulletOption is called from outside; while no target is held, it
 * searches for one every 0.2 s of accumulated deltaTime. Once it has a target, it turns the
 * missile toward it by at most 5° per call. Each enable spawns a MissileTrail instance that
 * follows this object.
 */
using UnityEngine;

public class MissileMove : MonoBehaviour,IBulletOption
{
    private GameObject targetObj;
    [SerializeField] private GameObject MissileTrail;

    private float time;

    private void OnEnable()
    {
        // The trail destroys itself once this object is gone or inactive, so each reuse needs a
        // new trail.
        Instantiate(this.MissileTrail).GetComponent<MissileTrail>().MissleObj = gameObject;
    }

    public void BulletOption()
    {
        if (!enabled || !gameObject.activeSelf) return;
        if (targetObj == null)
        {
            time += Time.deltaTime;
            if(time >= 0.2f)
            {
                time = 0;
                targetObj = SearchTarget();
            }            
        }            
        else
        {            
            // Subtracting 90 points the missile's up axis, not its right axis, at the target.
            float angleZ = Mathf.Atan2(targetObj.transform.position.y - transform.position.y,
                                       targetObj.transform.position.x - transform.position.x) * Mathf.Rad2Deg - 90;

            var q = Quaternion.Euler(new Vector3(0, 0, angleZ));
            // The turn limit is 5° per call, with no scaling by elapsed time.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, q, 5);
        }
    }

    private GameObject SearchTarget()
    {
        GameObject candidate = null;
        // The search circle is centered 2 units ahead with radius 6, so every candidate lies
        // within 8 units; its squared distance is always under the starting 100.
        float candidateSM = 100;

        foreach (Collider2D collider in Physics2D.OverlapCircleAll(transform.position + transform.up * 2, 6))
        {
            if (collider.gameObject.layer == 8)
            {
                
                float sm;
                // A dot product of at least -0.3 keeps targets ahead or to the side and rejects
                // those mostly behind.
                if(Vector3.Dot(transform.up, (collider.transform.position - transform.position).normalized) >= -0.3f)
                {
                    
                    sm = Vector2.SqrMagnitude( transform.position - collider.transform.position);
                    if (sm < candidateSM)
                    {
                        candidate = collider.gameObject;
                        candidateSM = sm;
                    }
                }
                
            }
        }

        return candidate;
    }
}
