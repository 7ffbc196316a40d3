/*
 * Creates a circular field of pooled bullets that grows and then shrinks. Start spawns (Amount +
 * 4)² bullets at random points within radius Amount and hides them. Over the first 1/3 s, Update
 * scales the object up and reveals each bullet as the edge passes its distance. The size then
 * holds until 4/3 s and shrinks to zero by about 1.533 s, hiding bullets again. Finally all
 * bullets are deactivated and the object is destroyed. bullets and distances share indices.
 */
using System.Collections.Generic;
using UnityEngine;

public class NightCity : MonoBehaviour
{
    private float range;
    private List<GameObject> bullets;
    private List<float> distances;
    private float maxSize;
    private float time =0;

    private SkillParentCatcher SPC;

    private void Start()
    {
        SPC = GetComponent<SkillParentCatcher>();
        bullets = new List<GameObject>();
        distances = new List<float>();

        range = SPC.Amount; 
        
        for(int i = 0; i < range + 4;i ++)
        {
            for(int j = 0;j < range + 4; j++)
            {
                // Taking the square root of a uniform value in [0, range²) spreads points evenly
                // over the disc's area instead of bunching them at the center.
                var r = Mathf.Sqrt(Random.Range(0, range * range));
                distances.Add(r);

                var angle  = Random.Range(0, 360) * Mathf.Deg2Rad;
                Vector3 reC = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle),0) * r + new Vector3(0, 0, -2);

                var bullet = SPC.PP.ReturnObj(reC + transform.position, transform.rotation, SPC.EquipIndex);
               
                bullets.Add(bullet);
            }
        }

        foreach (GameObject b in bullets)
        {
            b.SetActive(false);
        }
                 
        // The factor 6.7 converts scale into radius, so at full scale the visible radius equals
        // range.
        maxSize = range / 6.7f;

    }

    private void Update()
    {
        time += Time.deltaTime;

        if (time <= 1 / 3f)
        {
            // E.g. at time 1/6 s the scale is half of maxSize, so bullets within range / 2 are
            // shown.
            transform.localScale = Vector3.one * time * 3 * maxSize;
            for(int i = 0; i < bullets.Count; i++)
            {
                if (!bullets[i].activeSelf && distances[i] < transform.localScale.x * 6.7f )
                {
                    bullets[i].SetActive(true);
                }
            }
           
        }

        if (4 / 3f <= time && time < 1.5333333f)
        {
            // -5t + 23/3 equals 1 at t = 4/3 and 0 at t ≈ 1.533, giving a linear shrink.
            transform.localScale = Vector3.one * (-5 * time + (23 / 3f)) * maxSize;
            for (int i = 0; i < bullets.Count; i++)
            {
                if (bullets[i].activeSelf && distances[i] > transform.localScale.x * 6.7f)
                {
                    bullets[i].SetActive(false);
                }
            }

        }

        if (time > 1.5333333f)
        {
            foreach (GameObject b in bullets)
            {
                if (b.activeSelf)
                {
                    b.SetActive(false);
                }
            }
            // Bullets are only deactivated, not destroyed, so the pool can reuse them.
            Destroy(gameObject);
        }
    }
}
