/*
 * Fires a cross-shaped spread of pooled bullets. After clamping its position into ±9.4, it spawns
 * one bullet on its own spot. Each later step spawns bullets further out along +x, +y, -x and -y,
 * until every arm passes the ±9.5 bound; then the object destroys itself. Bullet spacing and step
 * delay both shrink as SkillParentCatcher.Amount grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrossFireBase : MonoBehaviour
{
    private readonly Vector3[] Direction = new Vector3[4] {
    new Vector3(1, 0, 0),
    new Vector3(0, 1, 0),
    new Vector3(-1, 0, 0),
    new Vector3(0, -1, 0)
    };

    private SkillParentCatcher SPC;

    private float BulletInterval;
    private float timeInterval;

    private void Start()
    {
        transform.position = new Vector3( Mathf.Clamp(transform.position.x, -9.4f, 9.4f), Mathf.Clamp(transform.position.y, -9.4f, 9.4f), 0);

        SPC = GetComponent<SkillParentCatcher>();
        // E.g. Amount 5 gives a spacing of 1.9 units and a delay of 0.1 s; the delay never goes
        // below 0.07 s.
        BulletInterval = 9.5f / SPC.Amount;
        timeInterval = Mathf.Clamp(0.5f / SPC.Amount, 0.07f, 1);
        
        StartCoroutine(Shot());
    }

    private IEnumerator Shot()
    {
        SPC.PP.ReturnObj(transform.position, transform.rotation, SPC.EquipIndex);
        yield return new WaitForSeconds(timeInterval);

        var flagArray = new bool[] {true, true, true, true};
        int a = 1;
        

        // The loop ends only once all four arms have been flagged out of bounds.
        while (flagArray[0] || flagArray[1] || flagArray[2] || flagArray[3])
        {
            for (int i = 0; i < 4; i++)
            {
                var vec = transform.position + Direction[i] * BulletInterval * a;
                // Because a only grows, an arm that has left the ±9.5 area stays out and spawns
                // nothing more.
                if (Mathf.Abs(vec.x) > 9.5f || Mathf.Abs(vec.y) > 9.5f)
                {
                    flagArray[i] = false;
                }
                else
                {
                    SPC.PP.ReturnObj(vec, transform.rotation, SPC.EquipIndex);
                }
            }

            a++;

            yield return new WaitForSeconds(timeInterval);
        }

        Destroy(gameObject);

    }
}
