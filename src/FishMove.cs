/*
 * Moves a swimming enemy sideways with a sine bob and wraps it from one side of the play area to
 * the other with fades, while running a search-then-rush routine. StartSearchMode turns the eye
 * red, fires three bullets and opens a 3-second window. In that window Update calls
 * StartAttackMode if the player is ahead and near. StartRush launches the rush, and
 * StopAttackModeOrSearchMode returns to plain swimming. The public angleFillAmount, colorTime and
 * PlayAnime are read each frame for tilt and eye color.
 */
using UnityEngine;

public class FishMove : MonoBehaviour,IEnemyAction
{
    [SerializeField]
    private bool swimLeft;
    private Transform Player;
    private Transform trans;
    private float time;
    private float lastSin;
    private CapsuleCollider2D cc2;
    private SpriteRenderer SR;
    [SerializeField]
    private SpriteRenderer Eye;
    [SerializeField]
    private Color eyeYellow;
    [SerializeField]
    private Color eyeRed;
    [SerializeField]
    private Sprite AttackSprite;
    [SerializeField]
    private GameObject attackObj;
    [SerializeField]
    private TrailRenderer TR;
    private NormalEnemyAttack NEA;
    public float colorTime;
    private float alpha = 1;

    private PoolParent PP;

    private Enemy enemy;
    private Animator animator;

    void Start()
    {
        enemy = GetComponent<Enemy>();
        PP = GameObject.FindGameObjectWithTag("EnemyEmitter").GetComponent<PoolParent>();

        // Overrides the serialized swimLeft with a coin flip.
        swimLeft = Random.value < 0.5f;

        NEA = GetComponent<NormalEnemyAttack>();
        Player = GameObject.FindGameObjectWithTag("Player").transform;
        trans = transform;
        SR = GetComponent<SpriteRenderer>();
        cc2 = GetComponent<CapsuleCollider2D>();
        animator = GetComponent<Animator>();


        // When swimLeft is true, the fish turns 180° about y and drifts toward +x (mag 1);
        // otherwise it drifts toward -x.
        if (swimLeft)
        {
            trans.rotation = Quaternion.Euler(0, 180, 0);
            mag = 1;
        }
    }

    private float angle;
    public float angleFillAmount;

    private bool SearchMode;
    private float StartSearchingTime;
    private float StartAttackingTime;
    private bool AttackMode;
    private Vector3 RushDirection;
    private Vector3 RushDKeep;
    /// <summary>
    /// Horizontal sign: -1 moves toward -x and 1 toward +x. It also sets the facing and the edge
    /// checks in LateUpdate.
    /// </summary>
    private int mag = -1;
    public bool PlayAnime;

    public void StartSearchMode()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(
            Resources.Load<EnemyData>("EnemyData").EnemyList[enemy.index].clips[0]);


        SearchMode = true;
        PlayAnime = false;
        Eye.color = eyeRed;
        StartSearchingTime = time;
        colorTime = 1;

        // Three bullets fanned at -120, -90 and -60 degrees, using the fish's current y rotation.
        for (int i = 0; i < 3; i++)
        {
            Quaternion rot = Quaternion.Euler(0, trans.rotation.eulerAngles.y, -120 + 30 * i);
            PP.ReturnObj(trans.position, rot, 0, 2);
        }
    }

    public void StartAttackMode()
    {
        RushDirection = Vector3.zero;
        AttackMode = true;
        // Rush velocity of 6 units per second toward where the player is at this moment. It is
        // held until StartRush.
        RushDKeep = new Vector3(Player.position.x - trans.position.x, Player.position.y - trans.position.y).normalized * 6;
        // Tilt for the rush, mirrored when swimLeft is true. Update applies it scaled by
        // angleFillAmount while PlayAnime is set.
        angle = Mathf.Atan2(RushDKeep.y, RushDKeep.x) * Mathf.Rad2Deg * (swimLeft ? -1 : 1) + (swimLeft ? 0 : 180);

        animator.SetTrigger("Rotate");
    }

    public void StartRush()
    {
        attackObj.SetActive(true);
        PlayAnime = false;
        RushDirection = RushDKeep;
        StartAttackingTime = Time.time;
    }

    public void StopAttackModeOrSearchMode()
    {
        attackObj.SetActive(false);
        AttackMode = false;
        SearchMode = false;
        PlayAnime = false;
        colorTime = 0;
        Eye.color = eyeYellow;
        // Resets the bob baseline so the next sine step does not jump.
        lastSin = Mathf.Sin(time);
        angle = 0;


        NEA.Attack();
    }
    void Update()
    {
        time += Time.deltaTime;

        //rotation
        if (PlayAnime)
        {
            trans.rotation = Quaternion.Euler(new Vector3(0, 90 + 90 * mag, angle * angleFillAmount));
            Eye.color = Color.Lerp(eyeYellow, eyeRed, colorTime);
        }


        if (AttackMode)
        {
            trans.position += RushDirection * Time.deltaTime;

            // The stop check needs a non-zero RushDirection, so the 1.5 s timer cannot end a rush
            // before StartRush has set StartAttackingTime.
            if ((Time.time - StartAttackingTime > 1.5f || Mathf.Abs(trans.position.y) > 9)
                && RushDirection.sqrMagnitude != 0)
            {
                RushDirection = Vector3.zero;

                animator.SetTrigger("Stop");
            }
            // No bobbing in attack mode, including the pause before the rush.
            return;
        }

        //search
        if (SearchMode)
        {
            if (time - StartSearchingTime > 3)
            {
                SearchMode = false;

                animator.SetTrigger("Stop");
            }

            Vector2 direction = Player.position - trans.position;
            // angle2 is 90 when the player is straight ahead toward +x and -90 toward -x, so it is
            // compared with 90 × mag. The attack starts if the player is within 30° of that
            // heading and the squared distance is under 50 (about 7.07 units).
            float angle2 = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;

            //30度くらい?
            if (Mathf.Abs(Mathf.DeltaAngle(angle2, 90 * mag)) <= 30 && direction.sqrMagnitude < 50)
            {
                StartAttackMode();
            }
        }

        //Sinで動かし
        float sin = Mathf.Sin(time);
        // Moves sideways at 0.7 units per second. Vertically it follows 0.7 × sin(time) by adding
        // only the change since the last frame.
        trans.position += new Vector3(Time.deltaTime * mag, sin - lastSin) * 0.7f;
        lastSin = sin;
    }

    private void LateUpdate()
    {
        if (AttackMode)
        {
            SR.sprite = AttackSprite;
        }

        // Past 8.9 on the leading side, the collider turns off and the fish fades at a quarter
        // alpha per second, about 4 s to zero. It then jumps to 13 on the trailing side at a
        // random whole y from -7 to 6.
        if (mag * trans.position.x > 8.9f)//より、画面外
        {
            //右方向
            if (cc2.enabled)
            {
                cc2.enabled = false;
            }

            alpha -= Time.deltaTime / 4;
            SR.color = new Color(1, 1, 1, alpha);
            Eye.color = new Color(Eye.color.r, Eye.color.g, Eye.color.b, alpha);
            //透ける

            Gradient gradientColor = new Gradient();
            gradientColor.SetKeys(
                //色は同じだけどRGBAとなっているのに注意
                new GradientColorKey[] { new GradientColorKey(eyeYellow, 0.38f), new GradientColorKey(eyeYellow, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(alpha * 0.5f, 0.38f), new GradientAlphaKey(0, 1.00f) }
            );

            TR.colorGradient = gradientColor;


            if (alpha <= 0)
            {
                trans.position = new Vector2(-13 * mag, Random.Range(-7, 7));
                //位置移動
            }
        }
        if (mag * trans.position.x < -8.9f)//より、画面内
        {
            // Fades in across the trailing margin: alpha is 0 at 13 units out and 1 at 8.9. The
            // collider returns once alpha reaches 0.9, about 9.31 units out. This local shadows
            // the field, which is reset to 1 for the next exit.
            float alpha = 1 + (trans.position.x * mag + 8.9f) / (13.0f - 8.9f);

            SR.color = new Color(1, 1, 1, alpha);
            Eye.color = new Color(Eye.color.r, Eye.color.g, Eye.color.b, alpha);
            Gradient trailGradient = TR.colorGradient;
            GradientAlphaKey[] alphaKeys = trailGradient.alphaKeys;
            alphaKeys[0].alpha = 0.5f * alpha;
            trailGradient.alphaKeys = alphaKeys;
            TR.colorGradient = trailGradient;

            if (SR.color.a >= 0.9f && !cc2.enabled)
            {
                cc2.enabled = true;
            }
            this.alpha = 1;



        }
    }

    public void EAttack() { }
    public void EOnDamanged() { }
}
