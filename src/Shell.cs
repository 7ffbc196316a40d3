/*
 * Fires a ring of 20 pooled bullets from the enemy's position unless the enemy is in its damaged
 * state, and deals contact damage to the player during a short window. EOnDamanged sets that state
 * and the animator's Damaged flag. CloseShell zeroes the fourth element multiplier and opens a 0.2
 * s window that Update counts down. OpenShell restores the multiplier and clears both flags.
 */
using UnityEngine;

public class Shell : MonoBehaviour,IEnemyAction
{
    Animator animator;
    bool nowDamagedAtackking = false;
    Enemy enemy;
    int BulletIndex;
    PoolParent PP;
    int CloseDamage = 10;
    float CloseDamageTime = 0;
    void Start()
    {
        animator = GetComponent<Animator>();
        enemy = GetComponent<Enemy>();
        EnemyBulletPool bulletPool = enemy.EE.GetComponent<EnemyBulletPool>();
        BulletIndex = bulletPool.ReturnEnemyBulletIndex(enemy.IndexInFloor, 0);
        PP = bulletPool.GetComponent<PoolParent>();
    }

    public void EAttack()
    {
        if (!nowDamagedAtackking)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(Resources.Load<EnemyData>("EnemyData").EnemyList[enemy.index].clips[0]);
            for (int i = 0; i < 20; i++)
            {
                // The int overload of Random.Range gives an offset from -9 to 8, so bullet 3 aims
                // between 51 and 68 degrees; base angles run from 0 to 380.
                float rotz = Random.Range(-9, 9) + 20 * i;
                PP.ReturnObj(transform.position, Quaternion.Euler(0, 0, rotz), BulletIndex, 8);
            }
        }
    }

    private void Update()
    {
        if (CloseDamageTime > 0)
            CloseDamageTime -= Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player"&&CloseDamageTime>0)
        {
            collision.gameObject.GetComponent<PlayerTime>().Damage(CloseDamage);
            // Setting -1 ends the window after one hit; Update only counts down positive values,
            // so the window stays shut until CloseShell reopens it.
            CloseDamageTime = -1;
        }
    }

    public void EOnDamanged()
    {
        nowDamagedAtackking = true;
        animator.SetBool("Damaged", true);
    }

    public void CloseShell()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(Resources.Load<EnemyData>("EnemyData").EnemyList[enemy.index].clips[1]);
        enemy.elementMags[3] = 0;
        CloseDamageTime = 0.2f;
    }

    public void OpenShell()
    {
        enemy.elementMags[3] = 1;
        nowDamagedAtackking = false;
        animator.SetBool("Damaged", false);
    }
}
