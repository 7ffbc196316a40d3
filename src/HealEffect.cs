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
            return;
        }

        trans.position = target.position;
        // deltaTime already follows timeScale, so the life runs out faster than real time when
        // timeScale is above 1.
        time -= Time.deltaTime;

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
