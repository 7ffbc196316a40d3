/*
 * Makes a rock that the player's charge attack breaks. Each hit subtracts the attacker's charge
 * level plus one from 4 HP. At 0 or below, the rock bursts 20 particles, turns off its collider,
 * animator and sprite, and deactivates itself 0.9 s later. Re-enabling a broken rock restores all
 * of these, resets HP and fires the Disactivate trigger.
 */
using UnityEngine;

public class TRex_LaserRock : MonoBehaviour
{
    ParticleSystem PS;
    Animator animator;
    SpriteRenderer SR;

    CapsuleCollider2D CC2;
    bool HitLaser;

    private int RockHP = 4;
    float time;

    private void Awake()
    {
        CC2 = GetComponent<CapsuleCollider2D>();
        PS = GetComponent<ParticleSystem>();
        animator = GetComponent<Animator>();
        SR = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        if(HitLaser)
        {
            animator.enabled = true;
            SR.enabled = true;
            HitLaser = false;
            time = 0;
            CC2.enabled = true;
            animator.SetTrigger("Disactivate");
            RockHP = 4;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.transform.root.tag == "Player")
        {
            //レーザーが当たってるとき
            int damage = collision.transform.parent.GetComponent<ChargeAttack>().lastChargeLevel + 1;
            RockHP -= damage;
            if(RockHP <= 0)
            {
                Destroied();
            }
        }
    }

    private void Update()
    {
        if(HitLaser)
        {
            time += Time.deltaTime;
            if(time > 0.9f)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Destroied()
    {
        // Checking the collider makes repeated calls do nothing while the rock is broken.
        if(CC2.enabled)
        {
            PS.Emit(20);
            animator.enabled = false;
            CC2.enabled = false;
            SR.enabled = false;
            HitLaser = true;
        }
    }
}
