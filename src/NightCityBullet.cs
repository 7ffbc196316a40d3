/*
 * Hides the bullet once at Start and re-enables its trigger collider each time it is enabled. It
 * disables the collider on its first trigger contact, so it hits once per activation.
 */
using UnityEngine;

public class NightCityBullet : MonoBehaviour
{
    private CircleCollider2D CC2;
    private void Start()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (CC2 == null)
        {
            CC2 = GetComponent<CircleCollider2D>();
        }
        
        CC2.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        CC2.enabled = false;
    }
}
