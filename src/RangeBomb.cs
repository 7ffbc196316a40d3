/*
 * Runs a delayed area bomb fired as a bullet. Each BulletOption call, made from outside, advances
 * a timer. While the timer is under BM.life, the bomb slides toward a random nearby target and its
 * timing circle grows to full size. Once past life, it explodes a single time: it plays a sound
 * and particles, sends every collider in its circle to BM.Attack, stops moving and hides its
 * sprites. It deactivates 0.9 seconds after life ends. OnEnable resets all of this state so the
 * object can be reactivated.
 */
using UnityEngine;

public class RangeBomb : MonoBehaviour, IBulletOption
{
    Transform TimingCir;
    BulletMove BM;
    float time;
    bool Explosioned;
    Collider2D[] hitEnemy;
    CircleCollider2D CC2;
    SpriteRenderer[] sprite = new SpriteRenderer[3];
    Vector3 initialPosi, targetPosi;

    [SerializeField]
    AudioClip clip;

    public Vector2 RandomRange;

    private void Start()
    {
        TimingCir = transform.GetChild(0);
        BM = GetComponent<BulletMove>();
        CC2 = GetComponent<CircleCollider2D>();
        sprite[0] = GetComponent<SpriteRenderer>();
        sprite[1] = TimingCir.GetComponent<SpriteRenderer>();
        sprite[2] = transform.GetChild(1).GetComponent<SpriteRenderer>();

        //作成時
        initialPosi = transform.position;
        // The target lies in a random direction, at a random distance between RandomRange.x and
        // RandomRange.y from the spawn point.
        targetPosi = initialPosi + (Vector3)Random.insideUnitCircle * Random.Range(RandomRange.x, RandomRange.y);
    }

    public void BulletOption()
    {
        if (!enabled || !gameObject.activeSelf)
            return;

        // The timer also drives the Slerp below as raw seconds. Slerp clamps t to 1, so the slide
        // ends after one second whatever life is.
        time += Time.deltaTime;

        //爆発準備
        if(time <= BM.life)
        {
            //位置平滑化
            transform.position = Vector3.Slerp(initialPosi, targetPosi, time);
            //拡大率の変更
            TimingCir.localScale = new Vector3(1, 1, 1) * time / BM.life;

        }
        //爆発
        else if(!Explosioned)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
            CC2.enabled = true;
            GetComponent<ParticleSystem>().Play();
            Explosioned = true;
            GetTarget();
            BM.speed = 0;

            foreach (var item in sprite)
            {
                item.enabled = false;
            }
        }

        if(time >= BM.life + 0.9f)
        {
            gameObject.SetActive(false);
        }
    }

    void GetTarget()
    {
        // The collider radius is scaled by the x scale; for example, radius 0.5 at scale 4 checks
        // 2 units.
        hitEnemy = Physics2D.OverlapCircleAll(transform.position, CC2.radius * transform.localScale.x);
        foreach (var hitObj in hitEnemy)
        {
            BM.Attack(hitObj.gameObject);
        }
    }

    private void OnEnable()
    {
        //初期化処理
        if(BM != null)
        {
            // BM is null until Start runs, and OnEnable fires before Start. So the first enable
            // skips this reset and Start sets the positions instead.
            foreach (var item in sprite)
            {
                item.enabled = true;
            }
            CC2.enabled = false;

            Explosioned = false;
            time = 0;

            TimingCir.localScale = new Vector3(0, 0, 1);

            //作成時
            initialPosi = transform.position;
            targetPosi = initialPosi + (Vector3)Random.insideUnitCircle * Random.Range(RandomRange.x, RandomRange.y);
        }
    }
}
