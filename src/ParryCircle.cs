/*
 * Clears nearby enemy bullets and then runs a 5-second cooldown, shown as a brief sprite fade.
 * Parry scans a circle of the given radius around the root transform and deactivates every
 * BulletMove that is not the player's. If it cleared anything, it plays a sound and starts the
 * cooldown. UpdateMethod is called from outside each frame and counts the cooldown down.
 */
using UnityEngine;

public class ParryCircle : MonoBehaviour
{
    public float radius;
    float CT;
    SpriteRenderer SR;

    [SerializeField]
    AudioClip clip;

    private void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
    }

    public void UpdateMethod()
    {
        if (!enabled || !gameObject.activeSelf)
            return;

        if (CT > 0)
        {
            if(CT >= 4.5f)
            {
                // Alpha is CT×2−9: 1 at CT = 5, 0.5 at 4.75 and 0 at 4.5, so the flash lasts half
                // a second.
                SR.color = new Color(1, 1, 1, CT * 2 - 9);
            }
            else
            {
                SR.color *= 0;
            }
            CT = Mathf.Clamp(CT - Time.deltaTime, 0, 5);
        }
    }

    public void Parry()
    {
        bool parried = false;

        if(CT <= 0 && radius > 0)
        {
            Collider2D[] hitBullet = Physics2D.OverlapCircleAll(transform.root.position, radius);
            foreach (var hitObj in hitBullet)
            {
                if (hitObj.GetComponent<BulletMove>() != null && !hitObj.GetComponent<BulletMove>().isPlayers)
                {
                    hitObj.gameObject.SetActive(false);
                    parried = true;
                }
            }

            if (parried)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
                CT = 5;
                SR.color = Color.white;
            }
        }
    }
}
