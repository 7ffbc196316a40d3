/*
 * Damages the player on a timer while they stay inside this trigger. Every 1.5 s spent inside
 * starts a burst that emits 8 particles on each of 5 frames, waits 0.5 s, and then deals 20 damage
 * to the PlayerTime captured on entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockRainGenerator : MonoBehaviour
{
    float time;
    bool InPlayer;
    ParticleSystem module;

    PlayerTime PT;

    private void Awake()
    {
        module = GetComponent<ParticleSystem>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            InPlayer = true;
            PT = collision.GetComponent<PlayerTime>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            InPlayer = false;
            // Leaving resets the timer, so each new entry waits a full 1.5 s again. A burst that
            // has already started still deals its damage.
            time = 0;
        }
    }

    private void Update()
    {
        if(InPlayer)
        {
            time += Time.deltaTime;
            if(time > 1.5f)
            {
                StartCoroutine(Generate());
                time = 0;
            }
        }
    }

    private IEnumerator Generate()
    {
        for(int i = 0; i < 5; i++)
        {
            module.Emit(8);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        PT.Damage(20);
    }
}
