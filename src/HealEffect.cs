using UnityEngine;

public class HealEffect : MonoBehaviour
{
    public Transform target;
    public float life;
    float time;
    Transform trans;

    private void OnEnable()
    {
        trans = transform;
        time = life;
    }

    void Update()
    {
        if (target == null)
        {
            Disactivate();
        }

        // Still runs after a null target has been handled above, so target must be non-null here.
        trans.position = target.position;
        // Multiplying deltaTime by timeScale makes the life run out faster than real time when
        // timeScale is above 1.
        time -= Time.deltaTime * Time.timeScale;

        if (time < 0)
        {
            Disactivate();
        }
    }

    void Disactivate()
    {
        target = transform.parent;
        gameObject.SetActive(false);
    }
}
