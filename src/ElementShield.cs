/*
 * A breakable shield on an enemy. Sword hits lower its 4 HP by the charge level plus one. At zero
 * it changes the root Enemy's element multipliers, hides, plays a particle for one second and then
 * deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElementShield : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] SRs;
    [SerializeField] private Color color;
    [SerializeField] private GameObject particle;
    private Enemy enemy;
    private int ShieldHP = 4;

    private void OnEnable()
    {
        // Re-enabling restores full shield HP and color.
        ShieldHP = 4;
        SRs[0].color = color;
        SRs[1].color = color;
    }

    void Awake()
    {
        enemy = transform.root.GetComponent<Enemy>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Sword>() != null)
        {
            // Charge level 1 deals 2 damage, so two such hits break a fresh shield.
            int damage = collision.GetComponentInParent<ChargeAttack>().lastChargeLevel + 1;
            ShieldHP -= damage;
            if (ShieldHP <= 0)
            {
                StartCoroutine(OnBroken());
            }
        }
    }

    private IEnumerator OnBroken()
    {
        enemy.elementMags = new float[] { 0.5f, 1.5f, 0.8f, 1f };
        SRs[0].color = Color.clear;
        SRs[1].color = Color.clear;
        particle.SetActive(true);
        yield return new WaitForSeconds(1f);
        particle.SetActive(false);
        gameObject.SetActive(false);
    }
}
