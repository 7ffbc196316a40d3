/*
 * Shows a warning sprite and an optional timing bar for the bullet's life, then hides them and
 * activates its last child as the laser. BulletOption advances the timer by Time.deltaTime per
 * call, then disables the component so later calls return early. OnEndAttack deactivates the
 * object and re-enables the component, and OnEnable resets the timer and the warning for reuse.
 */
using UnityEngine;

public class LaserParent : MonoBehaviour,IBulletOption {
    float time = 1f;
    float _time;

    BulletMove BM;

    [SerializeField]
    Transform TimingBar;

    [SerializeField]
    Transform entity;
    SpriteRenderer[] SRs = null;

    void OnEnable()
    {
        _time = 0f;

        // SRs stays null until Start, so on the first enable Start does the setup.
        if(SRs != null)
        {
            ChangeEnable(true);
            SRs[0].enabled = true;
            if (SRs[1] != null)
                SRs[1].enabled = true;
        }
    }

    void Start() {
        BM = GetComponent<BulletMove>();
        time = BM.life;

        entity = transform.GetChild(transform.childCount - 1);

        if(entity.GetComponent<BulletMove>() != null)
            entity.GetComponent<BulletMove>().DatabaseIndex = BM.DatabaseIndex;

        SRs = new SpriteRenderer[2];
        SRs[0] = GetComponent<SpriteRenderer>();
        if (TimingBar != null)
            SRs[1] = TimingBar.GetComponent<SpriteRenderer>();

        ChangeEnable(true);
    }

    public void BulletOption()
    {
        if (!enabled || !gameObject.activeSelf)
            return;

        if (_time < time) {
            _time += Time.deltaTime;
            if (SRs[1] != null)
                SRs[1].size = new Vector3(20f, _time / time);
        }else {
            ChangeEnable(false);
            enabled = false;
        }
    }

    public void OnEndAttack()
    {
        gameObject.SetActive(false);
        enabled = true;
    }

    void ChangeEnable(bool showWarning)
    {
        entity.gameObject.SetActive(!showWarning);
        SRs[0].enabled = showWarning;
        if (SRs[1] != null)
            SRs[1].enabled = showWarning;
    }
}
