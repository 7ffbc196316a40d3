/*
 * Runs a boss that alternates between moving and one of five attack coroutines: laser, bubble,
 * curse, spear and shield. NextAttack waits, draws an attack by lottery, moves the boss and then
 * starts that attack. Each attack ends by starting NextAttack again and nulling its own slot, so
 * it is not drawn again until ResetEnumerators refills the slots. Charge pauses the calling attack
 * for a charge effect and then resumes the same enumerator. DisActivate stops everything and fades
 * the boss out.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Sister : MonoBehaviour
{

    Transform trans;
    WaitForSeconds oneSWait = new WaitForSeconds(1f);
    GameObject[] CurseFields = new GameObject[2];
    int[] BulletIndexes;
    PoolParent PP;
    BossBasic BB;
    Animator animator;

    public AudioClip[] clips;
    PlayerMove Player;
    ParticleSystem.EmissionModule module;
    Enemy enemy;
    DirectionSprite DS;
    /// <summary>
    /// One enumerator per attack, indexed like attacks; a null slot means that attack has already
    /// run in the current cycle.
    /// </summary>
    IEnumerator[] enumerators = new IEnumerator[5];

    float SinTime;

    SpriteRenderer SR;
    [SerializeField]
    SpriteRenderer SubSR;
    /// <summary>
    /// MoveTime, ColorTime and RotateTime are only read in this class: NextAttack interpolates
    /// position, alpha and rotation by them, so they must be changed from outside for a move to
    /// play.
    /// </summary>
    public float MoveTime = 1;
    [SerializeField]
    Sprite[] sprites;
    [SerializeField]
    ParticleSystem subModule;
    [SerializeField]
    Transform TrunTable;
    [SerializeField]
    GameObject ElementShield;
    List<BulletMove> spears = new List<BulletMove>(8);
    [SerializeField]
    int[] attacks;
    /// <summary>
    /// Indexed by RemaindedBar - 1, so one bar left gives 8 spears and two bars give 6.
    /// </summary>
    int[] spearAmounts = new int[] { 8, 6 };
    int lastAttack = -1;
    public float ColorTime;
    public float RotateTime;
    /// <summary>
    /// Bubble counts per wave, indexed by RemaindedBar - 1 like spearAmounts.
    /// </summary>
    [SerializeField]
    int[] bubbleAmount;
    [SerializeField]
    Color CurseColor;

    private void Awake()
    {
        trans = transform;
        enemy = GetComponent<Enemy>();
        BB = GetComponent<BossBasic>();
        animator = GetComponent<Animator>();
        // Laser takes its pool index from the first entry and Bubble from the second.
        BulletIndexes = Resources.Load<EnemyData>("EnemyData").EnemyList[9].bulletIndexes;
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        module = particleSystem.emission;
        SR = GetComponent<SpriteRenderer>();
        DS = GetComponent<DirectionSprite>();
        // The first two children of the scene's Grid object become the curse fields, so that
        // object needs at least two children.
        Transform holder = FindObjectOfType<Grid>().transform;
        for (int i = 0; i < 2; i++)
        {
            CurseFields[i] = holder.GetChild(i).gameObject;
        }
    }

    public void ChangeEmitRate(int rate)
    {
        module.rateOverTime = rate;
    }

    // Start is called before the first frame update
    void Start()
    {
        // DS stays off except during Laser and Curse.
        DS.enabled = false;
        Player = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerMove>();
        PP = enemy.EE.GetComponent<PoolParent>();
        ResetEnumerators();
        StartCoroutine(NextAttack(2f));
    }

    // Update is called once per frame
    void Update()
    {
        if (SR.sprite == sprites[0])
        {
            // Adds the change in 0.3·sin(1.5·t) since the last frame, so the boss bobs around
            // wherever it was placed. This only runs while sprites[0] is shown, which each attack
            // restores when it ends.
            trans.position += new Vector3(0, Mathf.Sin((SinTime + Time.deltaTime / 1) * 1.5f) - Mathf.Sin(SinTime * 1.5f)) * 0.3f;
            SinTime += Time.deltaTime;
        }
    }

    void ResetEnumerators()
    {
        // Fresh enumerators are built because a finished one cannot be run again; Shield is
        // offered only while ElementShield is inactive.
        enumerators = new IEnumerator[] { Laser(), Bubble(), Curse(), Spear(), null };
        if (!ElementShield.activeSelf)
            enumerators[4] = Shield();
    }

    int LottelyAttackPattern()
    {
        List<int> AvailableAttacks = new List<int>();
        for (int i = 0; i < attacks.Length; i++)
        {
            if (BB.RemaindedBar <= attacks[i] && lastAttack != i && enumerators[i] != null)
            {
                AvailableAttacks.Add(i);
            }
        }
        int returning;
        // When nothing qualifies, the slots are refilled and the draw repeats; lastAttack is still
        // excluded, so the attack that just ran cannot open the new cycle.
        if (AvailableAttacks.Count == 0)
        {
            ResetEnumerators();
            returning = LottelyAttackPattern();
        }
        else
        {
            returning = AvailableAttacks[Random.Range(0, AvailableAttacks.Count)];
            lastAttack = returning;
        }

        return returning;
    }
    IEnumerator NextAttack(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        int index = LottelyAttackPattern();
        Vector3 startPosi = trans.position;
        Vector3 targetPosi;
        // lastAttack equals index here because the lottery has just set it.
        switch (lastAttack)
        {
            case 0:
                targetPosi = Vector3.zero;
                break;
            case 2:
                targetPosi = new Vector3(0, 9);
                break;
            default:
                targetPosi = RandomPosition.ReturnRandomPosition();
                break;
        }

        Vector3 direction = targetPosi - startPosi;
        // The -90 makes a sprite that faces up point along the move direction.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
        float time = 0;
        Transform subTrans = SubSR.transform;

        // Element multipliers are zero during the move; the saved values are later copied into
        // whatever array enemy.elementMags holds at that time.
        float[] cache = new float[4];
        enemy.elementMags.CopyTo(cache, 0);
        enemy.elementMags = new float[4];
        SR.sprite = sprites[1];
        yield return new WaitForSeconds(0.5f);
        animator.SetTrigger("Move");
        WaitForSeconds WfS = new WaitForSeconds(0.02f);
        // Runs in 0.02 s steps for at least 3 s and then keeps going until ColorTime reaches 1.
        // time counts steps rather than real elapsed time.
        while (time < 3 || (time >= 3 && ColorTime < 1))
        {
            yield return WfS;
            time += 0.02f;
            SR.color = new Color(1f, 1f, 1f, ColorTime);
            SubSR.color = new Color(1f, 1f, 1f, 1 - ColorTime);
            subTrans.rotation = Quaternion.Euler(0f, 0f, angle * RotateTime);
            // A MoveTime of 0 leaves the boss at startPosi, 1 puts it at targetPosi and 0.5 puts
            // it halfway; after 3 s the next line pins it to the target.
            trans.position = startPosi + (direction * MoveTime);
            if (time > 3)
                trans.position = targetPosi;
        }
        Debug.Log("ループ抜けた");
        trans.position = targetPosi;
        yield return new WaitForSeconds(0.5f);
        SR.sprite = sprites[0];
        cache.CopyTo(enemy.elementMags, 0);
        yield return oneSWait;
        StartCoroutine(enumerators[index]);
    }

    IEnumerator Laser()
    {
        yield return oneSWait;
        yield return oneSWait;
        DS.enabled = true;
        animator.SetBool("Spin", true);
        yield return oneSWait;
        animator.SetBool("Spin", false);
        yield return new WaitForSeconds(1.25f);

        for (int j = 0; j < 3; j++)
        {
            // Places three lasers at 30, 150 and 270 degrees, 2 units from the boss, each turned a
            // further 180 degrees to face inward; parenting them to TrunTable makes them follow
            // that transform.
            float angZ1 = j * 120 + 30;
            Vector3 positon = new Vector3(Mathf.Cos(angZ1 * Mathf.Deg2Rad), Mathf.Sin(angZ1 * Mathf.Deg2Rad)) * 2 + trans.position;
            PP.ReturnObj(positon, Quaternion.Euler(0, 0, angZ1 + 180), 1, BulletIndexes[0]).transform.SetParent(TrunTable);
        }
        yield return oneSWait;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[2]);
        yield return new WaitForSeconds(7);
        DS.enabled = false;
        SR.sprite = sprites[0];
        StartCoroutine(NextAttack(0));
        // Nulling the slot after StartCoroutine still happens in time, because NextAttack yields
        // on its wait before it draws.
        enumerators[0] = null;
    }

    IEnumerator Bubble()
    {
        yield return oneSWait;
        // A RemaindedBar of 1 reads bubbleAmount[0], so the bar count must be at least 1 and
        // within the array.
        int Amount = bubbleAmount[BB.RemaindedBar - 1];
        // Charge stops this coroutine, and the yield below leaves it paused here; firing starts
        // only once Charge resumes it.
        StartCoroutine(Charge(1));
        yield return null;
        WaitForSeconds WfS = new WaitForSeconds(1.5f);
        for (int x = 0; x < 3; x++)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[3]);
            for (int j = 0; j < Amount; j++)
            {
                // An Amount of 12 spaces the bullets 30 degrees apart; only the second of the
                // three waves spins the other way.
                TestRotate tR = PP.ReturnObj(trans.position, Quaternion.Euler(0, 0, j * 360f / Amount), 2, BulletIndexes[1]).GetComponent<TestRotate>();
                tR.speed = x == 1 ? -0.4f : 0.4f;
            }
            yield return WfS;
        }
        SR.sprite = sprites[0];
        StartCoroutine(NextAttack(1f));
        enumerators[1] = null;
    }

    IEnumerator Curse()
    {
        yield return oneSWait;
        DS.enabled = true;

        SpriteRenderer[] _SRs = new SpriteRenderer[2];
        ParticleSystem.ShapeModule[] S_modules = new ParticleSystem.ShapeModule[2];
        GameObject[] objs = new GameObject[2];
        BoxCollider2D[] BC2s = new BoxCollider2D[2];

        for (int i = 0; i < 2; i++)
        {
            _SRs[i] = CurseFields[i].GetComponent<SpriteRenderer>();
            objs[i] = CurseFields[i].transform.GetChild(0).gameObject;
            S_modules[i] = objs[i].GetComponent<ParticleSystem>().shape;
            BC2s[i] = objs[i].GetComponent<BoxCollider2D>();
            CurseFields[i].SetActive(true);
        }

        animator.SetTrigger("Curse");
        float time = 0;

        WaitForSeconds WfS = new WaitForSeconds(0.02f);
        for (int i = 0; i < 2; i++)
        {
            time = 0;
            // The curve -(t-1)²+1 is 0 at t=0, 1 at t=1 and 0 at t=2, so the field goes from black
            // to CurseColor and back. time is not reset between the two loops, so the second loop
            // continues from about 1.
            while (time < 1)
            {
                yield return WfS;
                _SRs[i].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
                time += 0.02f;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[5]);
            objs[i].SetActive(true);
            yield return oneSWait;
            // The collider is live for 1 s after the child appears; ResizeCurseField turns it back
            // on.
            BC2s[i].enabled = false;
            while (time < 2)
            {
                yield return WfS;
                _SRs[i].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
                time += 0.02f;
            }
            yield return new WaitForSeconds(0.5f);
            objs[i].SetActive(false);
            // After its solo pass each field is widened to 10 before both fire together, and both
            // are set to 5 at the end.
            ResizeCurseField(ref _SRs[i], ref BC2s[i], ref S_modules[i], 10);
        }

        yield return oneSWait;

        // Uses the same curve, but this time it is driven by Time.deltaTime.
        time = 0;
        while (time < 1)
        {
            yield return null;
            _SRs[0].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
            _SRs[1].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
            time += Time.deltaTime;
        }
        objs[0].SetActive(true);
        objs[1].SetActive(true);
        yield return oneSWait;
        BC2s[0].enabled = false;
        BC2s[1].enabled = false;

        while (time < 2)
        {
            yield return null;
            _SRs[0].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
            _SRs[1].color = Color.Lerp(Color.black, CurseColor, -(time - 1) * (time - 1) + 1);
            time += Time.deltaTime;
        }

        yield return new WaitForSeconds(0.5f);
        objs[0].SetActive(false);
        objs[1].SetActive(false);
        DS.enabled = false;
        SR.sprite = sprites[0];

        ResizeCurseField(ref _SRs[0], ref BC2s[0], ref S_modules[0], 5);
        ResizeCurseField(ref _SRs[1], ref BC2s[1], ref S_modules[1], 5);
        StartCoroutine(NextAttack(2f));
        enumerators[2] = null;
    }

    void ResizeCurseField(ref SpriteRenderer _sr,ref BoxCollider2D _bc,ref ParticleSystem.ShapeModule _sModule,float size)
    {
        // Height is fixed at 20. The collider and particle shape are shifted by -size/2, so they
        // span local x from -size to 0; a size of 10 covers -10 to 0.
        _sr.size = new Vector2(size, 20);
        _bc.size = new Vector2(size, 20);
        _bc.offset = new Vector2(-size / 2, 0);
        _bc.enabled = true;
        _sModule.scale = new Vector3(size, 20);
        _sModule.position = new Vector3(-size / 2, 0);
    }

    IEnumerator Spear()
    {
        yield return oneSWait;
        StartCoroutine(Charge(3));
        yield return null;
        // RemaindedBar must be 1 or 2 to index spearAmounts.
        int amount = spearAmounts[BB.RemaindedBar - 1];
        WaitForSeconds WfS = new WaitForSeconds(0.5f);
        for (int i = 0; i < amount; i++)
        {
            // The first spear plays no sound because Charge has just played clips[1].
            if (i != 0)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[1]);
            }
            // Spears are spread evenly on a circle of radius 1.5 around the boss.
            float angZ1 = (360f / amount) * i * Mathf.Deg2Rad;
            Vector3 moveVector = new Vector3(Mathf.Cos(angZ1), Mathf.Sin(angZ1)) * 1.5f;
            BulletMove move = PP.ReturnObj(moveVector + trans.position, trans.rotation, 0, 1).GetComponent<BulletMove>();
            spears.Add(move);
            yield return WfS;
        }

        // Spears i and i+amount are launched as a pair and sit 180 degrees apart on the circle; 8
        // spears give the pairs 0-4, 1-5, 2-6 and 3-7.
        amount /= 2;
        yield return oneSWait;
        SR.sprite = sprites[0];

        for (int i = 0; i < amount; i++)
        {
            Vector3 subVec;
            Vector3 directionVec;
            float angDir;
            // Both spears of a pair are aimed at where the player is now; after 0.5 s they get
            // speed 15 without being re-aimed.
            directionVec = Player.transform.position - spears[i].transform.position;
            angDir = Mathf.Atan2(directionVec.y, directionVec.x) * Mathf.Rad2Deg;
            spears[i].transform.rotation = Quaternion.Euler(0, 0, angDir - 90);
            subVec = Player.transform.position - spears[i + amount].transform.position;
            angDir = Mathf.Atan2(subVec.y, subVec.x) * Mathf.Rad2Deg;
            spears[i + amount].transform.rotation = Quaternion.Euler(0, 0, angDir - 90);
            yield return WfS;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[4]);
            spears[i].speed = 15;
            spears[i + amount].speed = 15;
            yield return oneSWait;
        }
        // A new list makes the next Spear run count from index 0.
        spears = new List<BulletMove>(8);
        enumerators[3] = null;
        yield return null;
        StartCoroutine(NextAttack(2f));
    }

    IEnumerator Shield()
    {
        yield return oneSWait;
        StartCoroutine(Charge(4));
        yield return null;
        ElementShield.SetActive(true);
        // Only the fourth multiplier stays at 1.
        enemy.elementMags = new float[] { 0, 0, 0, 1 };
        yield return oneSWait;
        SR.sprite = sprites[0];
        StartCoroutine(NextAttack(2f));
        enumerators[4] = null;
    }

    IEnumerator Charge(int StopEnumIndex,int ChargedSprite=2)
    {
        Debug.Log("stop");
        // This stops the attack that called Charge, which is paused at the yield after its
        // StartCoroutine(Charge(...)). The same enumerator is started again at the end and resumes
        // from that point.
        StopCoroutine(enumerators[StopEnumIndex]);
        SR.sprite = sprites[1];
        SingletonMonoBehaviour<AudioManager>.Instance.SetSE(clips[0]);
        ChangeEmitRate(40);
        yield return new WaitForSeconds(0.5f);
        ChangeEmitRate(0);
        yield return oneSWait;
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE();
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[1]);
        // ChargedSprite defaults to 2.
        SR.sprite = sprites[ChargedSprite];
        StartCoroutine(enumerators[StopEnumIndex]);
    }

    public void Activate()
    {
        enabled = true;
    }

    public void DisActivate()
    {
        // Also stops any pending NextAttack or Charge, so no further move or attack starts.
        StopAllCoroutines();
        module.enabled = false;
        StartCoroutine(Killed());
    }

    IEnumerator Killed()
    {
        float time = 0;
        ParticleSystem.EmissionModule _module = subModule.emission;
        _module.rateOverTime = 20;
        WaitForSeconds WfS = new WaitForSeconds(0.02f);
        // Fifty 0.02 s steps take alpha from 1 to 0 in about a second, and then the sub particles
        // stop.
        while (time < 1)
        {
            time += 0.02f;
            SR.color = new Color(1, 1, 1, 1 - time);
            yield return WfS;
        }
        _module.rateOverTime = 0;
    }
}
