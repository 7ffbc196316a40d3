/*
 * Holds an enemy's HP and rewards and applies hits. Damage scales the attack by element, subtracts
 * it, and sets a knockback that Update plays out; it also reports sounds and death to
 * EnemyManager. Normal enemies destroy themselves at zero HP and otherwise react through
 * NormalEnemyAttack, while bosses pass each hit's HP to BossBasic.
 */
using UnityEngine.Animations;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public EnemyManager EE;
    public int index; // DataBaseIndex
    public int IndexInFloor; // use this for increase hp and gauge
    public int CurrentHp;
    public int coin;
    public int EXP;

    public bool isBoss;
    public float[] elementMags = new float[] { 1, 1, 1, 1 };    // indexing by element. 0: fire, 1: mac, 2: light, 3: origin
    public bool canKnockBack = true;

    private Vector3 knockBackV3;
    private float knockBackMag;

    private NormalEnemyAttack NEA;
    private BossBasic BB;
    private bool Dead;

    private Transform trans;
    private CoinPool CP;

    private void Awake()
    {
        trans = transform;
        if (isBoss)
        {
            BB = GetComponent<BossBasic>();
        }
        else NEA = GetComponent<NormalEnemyAttack>();
    }

    void Start()
    {
        knockBackV3 = Vector3.zero;
        CP = GameObject.FindGameObjectWithTag("CoinPool").GetComponent<CoinPool>(); // 코인 프리팹, 씬 반대쪽 참조 (검빨의 면적^^ 버리긴 아까운)
    }

    private void Update()
    {
        // Knockback speed is 5 times the magnitude and the magnitude drops by 1 per second, so
        // magnitude 1 starts at 5 units per second and stops after one second.
        trans.position += knockBackV3 * knockBackMag * Time.deltaTime * 5;
        knockBackMag = Mathf.Clamp(knockBackMag - Time.deltaTime, 0, 10);
        // Knockback stops once the enemy is past 9 units on either axis.
        if (Mathf.Abs(trans.position.x) > 9f || Mathf.Abs(trans.position.y) > 9f)
        {
            knockBackMag = 0;
        }
    }

    public void Damage(float attack, Vector3 posi, int element, float KnockMag = 1f, bool ActivateOndamage = true) // bullet + player position
    {
        float elementMag = 1;
        switch (element)
        {
            case 0:
                elementMag = PlayerMove.Mags["Fire"] * elementMags[0];
                break;
            case 1:
                elementMag = PlayerMove.Mags["Mac"] * elementMags[1];
                break;
            case 2:
                elementMag = PlayerMove.Mags["Light"] * elementMags[2];
                break;
            // Element 3, or any value not handled above, uses only elementMags[3], with no player
            // multiplier.
            default:
                elementMag = elementMags[3];
                break;
        }
        // The result is truncated: fire with attack 100, Mags Fire 1.2 and elementMags 0.5 gives
        // 60, and a result of 0 counts as parried.
        int dam = (int)(attack * elementMag);

        if (dam == 0) EE.ParriedSE();
        else
        {
            CurrentHp -= dam;
            EE.DamagedSE();
        }
        if (canKnockBack)
        {
            knockBackV3 = (trans.position - posi).normalized;
            knockBackMag = KnockMag;
        }

        // Dead makes OnEnemyKilled fire only once, since bosses stay alive and can keep taking
        // hits.
        if (CurrentHp <= 0 && !Dead)
        {
            EE.OnEnemyKilled(trans.position);
            Dead = true;
            if(!isBoss) Destroy(gameObject);    // 보스는 보스맨에서, 일반몬스터는 뭐 죽으면 없어지죠 
        }
        else if(!isBoss&ActivateOndamage) NEA.OnDamaged();

        // Runs on every boss hit, including the lethal one, which empties the bars and disables
        // the boss components.
        if (isBoss) BB.OnDamaged(CurrentHp);
    }
}
