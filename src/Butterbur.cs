/*
 * Heals the most hurt of the other enemies. When the animator is in a state with one particular
 * tag, Teleport picks the living enemy with the lowest HP ratio below 1 and moves next to it;
 * otherwise it jumps to a random position. EAttack then heals that target and clears the choice,
 * so Teleport must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Butterbur : MonoBehaviour, IEnemyAction
{
    private Animator animator;
    private EnemyManager EE;

    private HealEffect HE;

    private float targetHPRatio = 1f;
    private Enemy targetEnemy;
    private Enemy enemy;

    void Start()
    {
        animator = GetComponent<Animator>();
        enemy = GetComponent<Enemy>();
        EE = enemy.EE;
        HE = transform.GetChild(0).GetComponent<HealEffect>();
    }

    public void EAttack()
    {
        if (targetEnemy == null)
        {
            // No target was chosen, so the wait state restarts from its beginning.
            animator.StopPlayback();
            animator.Play("Butterbur_Wait", 0,0f);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(Resources.Load<EnemyData>("EnemyData").EnemyList[enemy.index].clips[0]);
            HE.target = targetEnemy.transform;
            HE.gameObject.SetActive(true);

            // Heals the smaller of half the max HP and the missing fraction: with max HP 1000,
            // ratio 0.8 heals 200 and ratio 0.3 heals 500.
            float healingIndex = Mathf.Clamp(0.5f, 0, 1 - targetHPRatio);
            int healing = (int)(EE.ReturnMaxHP(targetEnemy.IndexInFloor) * healingIndex);
            // Healing goes through Damage as a negative amount with element 3, so elementMags[3]
            // scales it and no knockback or OnDamaged reaction follows.
            targetEnemy.Damage(-healing,transform.position,3, 0, false);

            targetHPRatio = 1;
            targetEnemy = null;
        }
    }

    public void EOnDamanged()
    {
        animator.SetTrigger("Move");
    }

    private void OnDestroy()
    {
        Destroy(HE.gameObject);
    }

    public void Teleport()
    {
        Vector2 telePosi = Vector2.zero;
        if(EE.EnemyAmount > 1)
        {
            if(animator.GetCurrentAnimatorStateInfo(0).tagHash == -2082672713)
            {
                Debug.Log("attack");
                List<GameObject> enemyList = EE.enemies;
                
                targetEnemy = null;
                // Starting at 1 leaves out full-HP enemies, and hpRatio > 0 leaves out dying ones.
                targetHPRatio = 1;

                foreach(var thisenemy in enemyList)
                {
                    if (thisenemy == null) continue;

                    Enemy EM = thisenemy.GetComponent<Enemy>();
                    if (EM == enemy) continue;

                    float hpRatio = (float)EM.CurrentHp / EE.ReturnMaxHP(EM.IndexInFloor);

                    if(hpRatio < targetHPRatio && hpRatio > 0)
                    {
                        targetHPRatio = hpRatio;
                        targetEnemy = EM;
                    }
                }

                if(targetEnemy != null)
                {
                    // Lands one unit closer to the origin than the target, on the line through it.
                    telePosi = targetEnemy.transform.position - targetEnemy.transform.position.normalized;
                    transform.position = telePosi;
                    return;
                }
            }
        }
        telePosi = RandomPosition.ReturnRandomPosition();
        transform.position = telePosi;
        Debug.Log("teleported");
    }
}
