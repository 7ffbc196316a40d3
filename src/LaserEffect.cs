/*
 * Laser sprite and trigger collider that widen to width on enable, then flicker in width. Hitting
 * a Flag-tagged collider calls TRex_LaserRock.Destroied on it.
 */
using UnityEngine;

public class LaserEffect : MonoBehaviour {

    SpriteRenderer SR;
    public float width = 0.875f;
    BoxCollider2D BC2;

    public float SizeSpeed;
    float sizeFill;

    void Awake()
    {
        SR = GetComponent<SpriteRenderer>();
        BC2 = GetComponent<BoxCollider2D>();
    }

    void OnEnable()
    {
        SizeSpeed = 10f;
        sizeFill = 0f;
    }

	void Update () {

        if (SizeSpeed != 0)
        {
            // At 10 per second the fill takes 0.1 s. A negative SizeSpeed set from outside shrinks
            // the laser and deactivates the object once the fill drops below zero.
            sizeFill += Time.deltaTime * SizeSpeed;
            if (sizeFill > 1f)
            {
                sizeFill = Mathf.Clamp01(sizeFill);
                SizeSpeed = 0;
            }
            
            if(sizeFill < 0)
            {
                SizeSpeed = 0;
                gameObject.SetActive(false);
            }
            Vector2 v2 = new Vector2(sizeFill * width, 4.7f);
            SR.size = v2;
            BC2.size = v2;

            return;
        }
        // Switches between width and width + 0.125 every 1/12 s; only the sprite flickers, and the
        // collider keeps its size.
        float h1 = (int)(Time.time * 12f);
        Vector2 v = new Vector2(width + 0.125f * (h1 % 2), 4.7f);
        SR.size = v;

	}

	void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Flag")
            collision.GetComponent<TRex_LaserRock>().Destroied();
	}
}
