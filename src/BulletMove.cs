/*
 * Holds a bullet's stats, loads them from the skill or enemy bullet data assets in Initialize, and
 * moves the bullet only when another component calls UpdateMethod. Start runs the first
 * Initialize, and OnEnable re-runs it when a pooled bullet comes back. A hit calls HitEffect,
 * which hides and stops the bullet for half a second before it is deactivated; penetrating bullets
 * skip this and keep flying.
 */
using UnityEngine;

public class BulletMove : MonoBehaviour
{
    public int DatabaseIndex; // astype
    public int EquipIndex;    // For SkillBullet
    public float speed;
    public int ATK;
    public int Element;       // For Skill bullet
    #region Flags
    public bool isBasicBullet;
    public bool isPlayers;
    public bool isPenetrating;    // Penetrable and bounced by trial enemy.
    #endregion

    public float life = 20f;
    private IBulletOption[] bulletOptions = new IBulletOption[0];
    private bool isFinishedStart;
    private float afterHit;
    private Transform trans; // bullet
    private ParticleSystem PS;
    private SpriteRenderer SR;
    private CircleCollider2D CC2; // for Basic Bullet
    private BoxCollider2D BC2;    // for Basic Bullet

    private void Awake()
    {
        // Gathered once, from this object and its children; each option runs on every UpdateMethod
        // call.
        bulletOptions = GetComponentsInChildren<IBulletOption>();
        trans = transform;
        SR = GetComponent<SpriteRenderer>();
    }
    void OnEnable()
    {
        // Until Start has run, the colliders and the first Initialize aren't set up, so the first
        // enable does nothing.
        if (!isFinishedStart) return;
        // Turns the sprite back on and clears the hit timer after HitEffect on a pooled bullet.
        SR.enabled = true;
        afterHit = 0;
        Initialize();
    }
    void Start()
    {
        if (GetComponent<ParticleSystem>() != null) PS = GetComponent<ParticleSystem>();

        if (!isPlayers && isBasicBullet)    // 성능을 위해 기본 총알이 적 총알일때만 collider를 켜서 감지한다. 개체수가 많기때문
        {
            BC2 = GetComponent<BoxCollider2D>();
            CC2 = GetComponent<CircleCollider2D>();
        }

        Initialize();
        isFinishedStart = true;
    }

    private void Initialize() // 생성될 때 총알 정보 초기화
    {
        BulletData bulletData = null;

        if (isPlayers)  // SkillBullet의 총알 스텟 초기화
        {
            var skillbullets = Resources.Load<SkillBulletData>("SkillBullets");
            bulletData = skillbullets.skillBullets[DatabaseIndex].BulletData;
            ATK = SaveData.gameData.equipingASkills[EquipIndex].ATK;
            // Three skill bullets per element: DatabaseIndex 7 gives element 2, which Enemy.Damage
            // treats as Light.
            Element = DatabaseIndex / 3;
        }
        else       //EnemyBullet의 총알 스텟 초기화
        {
            var bullet = Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets[DatabaseIndex];
            bulletData = bullet.BulletData;
            ATK = bullet.BasisATK;
            if (isBasicBullet)
            {
                if(bullet.ColliderSize.y == 0)  //원형 콜라이더
                {
                    // A ColliderSize y of zero marks a circle of radius x, and only one of the two
                    // colliders stays enabled.
                    BC2.enabled = false;
                    CC2.enabled = true;
                    CC2.radius = bullet.ColliderSize.x;
                }
                else                            // 직사각 콜라이더
                {
                    CC2.enabled = false;
                    BC2.enabled = true;
                    BC2.size = bullet.ColliderSize;
                }
            }
        }
        // A parented bullet divides by its parent's scale to keep its world size: size 0.5 under a
        // parent scaled 2 gives local scale 0.25.
        if (trans.parent == null) trans.localScale = Vector3.one * bulletData.size;
        else
        {
            Vector3 playerscale = trans.parent.transform.localScale;
            trans.localScale = new Vector3(bulletData.size / playerscale.x, bulletData.size / playerscale.y, 1);
        }
        isPenetrating = bulletData.isPenetrating;
        SR.sprite = bulletData.sprite;
        SR.color = bulletData.color;
        speed = bulletData.speed;
        life = bulletData.life;
    }

    public void UpdateMethod()
    {
        foreach (var bulletOption in bulletOptions)
        {
            bulletOption.BulletOption();
        }

        // Options run first and may disable the bullet, in which case it doesn't move.
        if (!enabled || !gameObject.activeInHierarchy) return;

        trans.localPosition += trans.up * speed * Time.deltaTime;
        life -= Time.deltaTime;
        if (life <= 0)
        {
            Disable();
        }

        if (trans.position.x * trans.position.x + trans.position.y * trans.position.y > 20 * 20) // 게임화면을 벗어나면 사라짐 //현재 20 basic size(10)^2 * 2
        {
            Disable();
        }

        // Counts down the 0.5 seconds set by HitEffect, then deactivates the bullet.
        if (afterHit > 0f)
        {
            afterHit -= Time.deltaTime;
            if (afterHit <= 0f)
            {
                afterHit = 0;
                Disable();
            }
        }
        // This 11.5-unit square lies inside the 20-unit circle above, so it removes bullets
        // sooner.
        if(Mathf.Abs(trans.position.x) >= 11.5f || Mathf.Abs(trans.position.y) >= 11.5f)
        {
            Disable();
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        Attack(collision.gameObject);
    }
    public void Attack(GameObject damagedObj)
    {
        // Player bullets hit layer 8 objects not tagged Flag, with zero knockback; enemy bullets
        // hit layer 9 through PlayerTime.Damage.
        if (isPlayers && damagedObj.layer == 8 && damagedObj.tag != "Flag")
        {
            float dam = ATK;
            damagedObj.GetComponent<Enemy>().Damage(dam, trans.position, Element, 0f, true);
            if (isPenetrating == false) HitEffect();
        }
        if (!isPlayers && damagedObj.layer == 9)
        {
            int dam = ATK;
            damagedObj.GetComponent<PlayerTime>().Damage(dam);
            if (isPenetrating == false) HitEffect();
        }
    }

    private void HitEffect()
    {
        // Hides the sprite and sets speed to 0 while the optional particle plays.
        afterHit = 0.5f;
        SR.enabled = false;
        speed = 0;
        if (PS != null)
        {
            PS.Play();
        }
    }
    private void Disable()
    {
        gameObject.SetActive(false);
    }
}
