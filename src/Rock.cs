/*
 * Animates one rock spike: it waits 1 s, then over 0.05 s grows to height 2 while sliding 0.4 ×
 * mag along x. It then holds with its collider on for 1 s, retracts over 0.05 s and deactivates
 * itself. time grows by Time.deltaTime on each BulletOption call, and OnEnable resets it and the
 * start position, so a pooled rock replays from the start.
 */
using UnityEngine;

public class Rock : MonoBehaviour,IBulletOption
{
    float time;
    float waitTime = 1f;
    float SprintTime = 0.05f;
    float KeepTime = 1f;
    [SerializeField] BoxCollider2D BC2;
    [SerializeField] SpriteRenderer SR;
    [SerializeField] Transform trans;
    Vector3 startPosi;
    /// <summary>
    /// A negative mag makes the rock extend toward -x.
    /// </summary>
    public float mag;
    private void OnEnable()
    {
        startPosi = trans.position;
        time = 0;
    }


    public void BulletOption()
    {
        if (!enabled || !gameObject.activeSelf)
        {
            return;
        }
        time += Time.deltaTime;
        if (time < waitTime)
        {
            return;
        }
        else if (time < waitTime + SprintTime)
        {
            float time2 = time - waitTime;
            SR.size = new Vector2(1.25f, Mathf.Clamp(2 / SprintTime * time2, 0, 2));
            trans.position = new Vector3(0.4f * mag / SprintTime * time2, 0) + startPosi;
        }
        else if (!BC2.enabled && time < waitTime + SprintTime + KeepTime)
        {
            BC2.enabled = true;
            SR.size = new Vector2(1.25f, 2);
            trans.position = new Vector3(0.4f * mag, 0) + startPosi;
        }

        if (time > waitTime + SprintTime + KeepTime && time <= waitTime + SprintTime * 2 + KeepTime)
        {
            float time2 = time - (waitTime + SprintTime + KeepTime);
            if (BC2.enabled)
            {
                BC2.enabled = false;
            }
            SR.size = new Vector2(1.25f, 2 * (1 - time2 / SprintTime));
            trans.position = new Vector3(0.4f * mag * (1 - time2 / SprintTime), 0, 0) + startPosi;
        }

        if (time > waitTime + SprintTime * 2 + KeepTime)
        {
            SR.size = new Vector2(1.25f, 0);
            BC2.enabled = false;
            gameObject.SetActive(false);
        }
    }
}
