/*
 * Times a normal enemy's attacks: a countdown fires the Attack trigger, and Attack calls the
 * IEnemyAction and draws the next delay.
 */
using UnityEngine;

public class NormalEnemyAttack : MonoBehaviour
{
    public int EnemyIndex;
    IEnemyAction EnemyActon;
    Vector2 attackTimeRange;
    float attackTime;
    Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();
        EnemyActon = GetComponent<IEnemyAction>();
        EnemyDatas enemyDatas = Resources.Load<EnemyData>("EnemyData").EnemyList[EnemyIndex];
        attackTimeRange = enemyDatas.AttackTimeRange;
        // EnemyIndex is assigned after Instantiate, so it is read here. The first delay adds up to
        // ±x/2; for example, a range of (2, 4) gives 1 to 5 s.
        attackTime = Random.Range(attackTimeRange.x, attackTimeRange.y) + Random.Range(-attackTimeRange.x / 2, attackTimeRange.x / 2);
    }

    void Update()
    {
        attackTime -= Time.deltaTime;
        if(attackTime <= 0)
        {
            animator.SetTrigger("Attack");
            // Parks the timer far ahead so the trigger fires once; Attack then sets the real
            // delay.
            attackTime += 1000;
        }
    }

    public void Attack()
    {
        EnemyActon.EAttack();
        attackTime = Random.Range(attackTimeRange.x, attackTimeRange.y);
    }

    public void OnDamaged()
    {
        EnemyActon.EOnDamanged();
    }
}
