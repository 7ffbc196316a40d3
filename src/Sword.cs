/*
 * Applies sword hits to layer-8 colliders on trigger contact. Damage is the base ATK from save
 * data, times the last charge level's multiplier, plus the passive skill's bonus: ATK 10 at level
 * 2 with +1 gives 16. While penetration charges remain, non-boss enemies are hit without the
 * attack trigger and one charge is used. Otherwise the attack animation plays, and the player
 * recoils from enemies that can't be knocked back.
 */
using UnityEngine;

public class Sword : MonoBehaviour
{
    int ATK;

    [SerializeField] ChargeAttack CA;
    [SerializeField] PlayerMove PM;
    [SerializeField] Animator animator;

    float[] magnifications = new float[] { 1.0f, 1.2f, 1.5f, 2.0f };

    // Start is called before the first frame update
    void Start()
    {
        ATK = SaveData.Parameter[0];
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.layer == 8)
        {
            // Flag-tagged targets only trigger the animation and take no damage.
            if(collision.gameObject.tag == "Flag")
            {
                animator.SetTrigger("Attack");
                return;
            }

            int damage = (int)(ATK * magnifications[CA.lastChargeLevel])+ SaveData.gameData.equipingPSkill.ATK_Plus;
            float knockBack = (1 + 0.2f * CA.lastChargeLevel) * PlayerMove.Mags["Knock"];
            Enemy enemy = collision.GetComponent<Enemy>();

            if (PM.penetratableEnemyNum > 0 && collision.tag != "Boss")
            {
                enemy.Damage(damage, enemy.transform.position, 3, knockBack, true);
                PM.penetratableEnemyNum--;
            }
            else
            {
                animator.SetTrigger("Attack");
                //ノックバック可否
                if (!enemy.canKnockBack)
                {
                    PM.KnockBack(enemy.transform.position);
                }
                enemy.Damage(damage, transform.root.position, 3, knockBack, true);
            }

        }
    }
}
