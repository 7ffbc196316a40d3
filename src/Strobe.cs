/*
 * On Start, damages every layer-8 collider within 6.7 units, with less damage the farther away it
 * is. Damage is SPC.ATK − i + 2, using the smallest i from 2 to 7 whose square covers the squared
 * distance, clamped to 1–100. A distance of 1.5 deals ATK and 3.5 deals ATK−2. Delete destroys the
 * object.
 */
using UnityEngine;

public class Strobe : MonoBehaviour
{
    SkillParentCatcher SPC;
    public PlayerMove PM;
    private void Start()
    {
        SPC = GetComponent<SkillParentCatcher>();
        Collider2D[] hitEnemy = Physics2D.OverlapCircleAll(transform.position, 6.7f);
        foreach (var hitObj in hitEnemy)
        {
            //タグでなく、レイヤーにしておく
            if (hitObj.gameObject.layer == 8)
            {
                float SqrDistance = (transform.position - hitObj.transform.position).sqrMagnitude;
                for (int i = 2; i < 8; i++)
                {
                    if(SqrDistance <= i * i)
                    {
                        Attack(hitObj.gameObject, Mathf.Clamp(SPC.ATK - i + 2, 1, 100));
                        break;
                    }
                }
            }
        }
    }

    void Attack(GameObject obj, int damage)
    {
        obj.GetComponent<Enemy>().Damage(damage, transform.position, 2, 0.5f, true);
    }

    public void Delete()
    {
        Destroy(gameObject);
    }
}
