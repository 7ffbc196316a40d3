/*
 * Drives a boss through a loop of attack coroutines. Start fades in the eyes, howls and queues
 * NextAttack. NextAttack draws an attack index, walks the boss to a target x and starts that entry
 * of enumerators. Each attack ends by nulling its own slot and starting NextAttack(2), so every
 * pattern runs once before ResetEnumerators refills the array with fresh iterators. Howl and
 * LaserCharge pause an attack by stopping, and later restarting, the same iterator in enumerators,
 * which resumes it where it stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TRex : MonoBehaviour
{
    Transform trans;
    int[] BulletIndexes;
    PoolParent PP;
    BossBasic BB;
    Animator animator;
    public AudioClip[] clips;
    PlayerMove Player;
    float FixedY = 10.46f;
    IEnumerator[] enumerators;
    List<GameObject> LaserPoints = new List<GameObject>();
    Enemy enemy;
    SpriteRenderer SR;
    SpriteRenderer subSR;
    Animator CameraAnim;
    [SerializeField] private Vector3 mousePosi;
    [SerializeField] private Vector3 HandPosi;
    [SerializeField] Sprite[] HeadSprites;
    [SerializeField] Sprite[] EyeSprites;
    [SerializeField] private Material mat;
    [SerializeField] private Transform[] Hands;
    private GameObject[] laserObjs = new GameObject[2];
    GameObject HowlObj;
    ParticleSystem.EmissionModule module;
    [SerializeField] private int[] attacks;
    [SerializeField] private GameObject Dust;
    [SerializeField] private GameObject LaserPointsRock;
    [SerializeField] private int[] clawTime;

    void Awake()
    {
        // The Flag object is activated and untagged, so later searches for the Flag tag no longer
        // find it.
        var Flag = GameObject.FindGameObjectWithTag("Flag").gameObject;
        Flag.SetActive(true);
        Flag.tag = "Untagged";
        SR = GetComponent<SpriteRenderer>();
        mat.SetFloat("Interval", 0.4f);
        trans = transform;
        // Children are fetched by position: 0 is the eye sprite, 3 the howl object, and 4 and 5
        // the two laser objects. The prefab's child order must therefore stay fixed.
        HowlObj = trans.GetChild(3).gameObject;
        subSR = trans.GetChild(0).GetComponent<SpriteRenderer>();
        Player = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerMove>();
        BB = GetComponent<BossBasic>();
        animator = GetComponent<Animator>();
        BulletIndexes = Resources.Load<EnemyData>("EnemyData").EnemyList[10].bulletIndexes;
        var ps = GetComponent<ParticleSystem>();
        module = ps.emission;
        enemy = GetComponent<Enemy>();
        laserObjs[0] = trans.GetChild(4).gameObject;
        laserObjs[1] = trans.GetChild(5).gameObject;
        CameraAnim = Camera.main.GetComponent<Animator>();
    }

    IEnumerator Start()
    {
        // EE is assigned after Instantiate returns, which is after Awake, so the pool is looked up
        // here.
        PP = GetComponent<Enemy>().EE.GetComponent<PoolParent>();
        ResetEnumerators();
        float color = 0;
        WaitForSeconds WfS = new WaitForSeconds(0.02f);
        // Alpha rises by 0.04 every 0.02 s and reaches 1 after 25 steps, about half a second.
        while (color < 1)
        {
            yield return WfS;
            color += 0.04f;
            subSR.color = new Color(1, 0.82f, 0.41f, color);
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(Howl());
        StartCoroutine(NextAttack(4));
    }

    /// <summary>
    /// Defaults to 0, so Claw is excluded from the first draw.
    /// </summary>
    int lastAttack;

    int LottelyAttackPattern()
    {
        List<int> can = new List<int>();
        int lottery;
        var RB = BB.RemaindedBar;
        for (int n = 0; n < attacks.Length; n++)
        {
            // An attack qualifies when the remaining bar count is at most attacks[n], it differs
            // from the previous pick, and its iterator is unused. For example, with RemaindedBar
            // 2, an attack whose limit is 1 waits until the bar drops to 1.
            if (RB <= attacks[n] && lastAttack != n && enumerators[n] != null)
            {
                can.Add(n);
            }
        }
        if (can.Count == 0)
        {
            // With no candidates left, fresh iterators are created and the draw repeats.
            ResetEnumerators();
            lottery = LottelyAttackPattern();
            return lottery;

        }
        else
        {
            lottery = can[Random.Range(0, can.Count)];
            lastAttack = lottery;
            return lottery;
        }
    }

    void ResetEnumerators()
    {
        // The slot order is the attack index used by attacks[], NextAttack's switch and each
        // attack's own nulling.
        enumerators = new IEnumerator[] { Claw(), RockPath(), Fire(), RockLaser(), Laser()};
    }

    void ChangeSprite(int index)
    {
        SR.sprite = HeadSprites[index];
        subSR.sprite = EyeSprites[index];
    }

    IEnumerator NextAttack(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        int index = LottelyAttackPattern();
        float MoveWhere;
        switch (index)
        {
            case 0:
            case 1:
                MoveWhere = Player.transform.position.x;
                break;
            case 2:
                // This is the integer overload, so it returns a whole number from -7 to 6.
                MoveWhere = Random.Range(-7, 7);
                break;
            default:
                MoveWhere = 0;
                break;
        }
        float MoveAmount = Mathf.Abs(MoveWhere - trans.position.x);
        int direction = MoveWhere < trans.position.x ? -1 : 1;
        WaitForSeconds WfS = new WaitForSeconds(0.01f);
        // Steps 0.04 units every 0.01 s until the distance is used up. The last step can overshoot
        // by up to 0.04; for example, 1 unit takes 25 steps.
        while (MoveAmount > 0)
        {
            MoveAmount -= 0.04f;
            trans.position += new Vector3(0.04f * direction, 0);
            yield return WfS;
        }

        StartCoroutine(enumerators[index]);
    }

    IEnumerator Claw()
    {
        yield return new WaitForSeconds(2);
        animator.SetBool("Claw", true);
        WaitForSeconds WfS = new WaitForSeconds(1.5f);
        WaitForSeconds WfS2 = new WaitForSeconds(0.02f);
        WaitForSeconds WfS3 = new WaitForSeconds(0.5f);
        // clawTime is indexed by remaining bars minus one. Each pass waits 1.5 s, and the last
        // pass breaks right after its wait, so a count of 3 gives two slides.
        for (int n = 0; n < clawTime[BB.RemaindedBar - 1]; n++)
        {
            yield return WfS;
            if (n == clawTime[BB.RemaindedBar - 1] - 1)
            {
                break;
            }
            float time = 0;
            float startX = trans.position.x;
            float Distance = Player.transform.position.x - startX;
            // Slides x linearly from the start to the player's x, sampled when the slide begins,
            // in 50 steps of 0.02 at height FixedY.
            while (time < 1f)
            {
                trans.position = new Vector3(startX + Distance * time, FixedY);
                yield return WfS2;
                time += 0.02f;
            }
            yield return WfS3;
        }
        animator.SetBool("Claw", false);
        enumerators[0] = null;
        StartCoroutine(NextAttack(2));
    }

    public void ClawShot(int mag)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[3]);
        // A yaw of 180 × mag mirrors the shot, which spawns 2.35 units below the boss.
        PP.ReturnObj(trans.position - new Vector3(0, 2.35f), Quaternion.Euler(0, 180 * mag, 0), 2, BulletIndexes[2]);
    }

    IEnumerator RockPath()
    {
        yield return new WaitForSeconds(1);
        animator.SetTrigger("RockPath");
        yield return new WaitForSeconds(1f);
        Quaternion left = Quaternion.Euler(180, 180, 0);
        Quaternion right = Quaternion.Euler(180, 0, 0);
        WaitForSeconds WfS = new WaitForSeconds(0.07f);
        int count = 0;
        while (count < 2)
        {
            float PositionY = trans.position.y + HandPosi.y;
            Vector3 parentPosi = new Vector3(trans.position.x + HandPosi.x * (-1 + count * 2), PositionY);
            Dust.transform.position = parentPosi;
            Dust.SetActive(true);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[2]);

            // Nine steps from n = -3 to 5 scale each rock by 1.2^n, from about 0.58 to 2.49. The
            // chain grows as it runs downward by 1.76 × size per step.
            for (int n = -3; n < 6; n++)
            {
                // Only the x of parentPosi is used below; the height comes from PositionY.
                parentPosi = new Vector3(parentPosi.x, 0);
                yield return WfS;
                if(n == 4)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[4]);
                }
                float size = Mathf.Pow(1.2f, n);
                // Z values of -0.02n and -(2n + 1) × 0.01 give each later rock a smaller z than
                // the ones before it.
                Vector3 posi = new Vector3(parentPosi.x, PositionY, (2 * n) * -0.01f);
                GameObject obj = PP.ReturnObj(posi, right, 1, BulletIndexes[0]);
                obj.transform.localScale = Vector3.one * size;
                Rock rock = obj.GetComponent<Rock>();
                rock.mag = size;
                rock.enabled = true;
                yield return WfS;
                posi = new Vector3(parentPosi.x, PositionY - 0.8f * size, (2 * n + 1) * -0.01f);
                // The second rock uses the left rotation, sits 0.8 × size lower and gets a
                // negative mag, so it extends toward -x.
                GameObject obj2 = PP.ReturnObj(posi, left, enemy.IndexInFloor, 13);
                obj2.transform.localScale = Vector3.one * size;
                PositionY -= 1.76f * size;
                Rock rock2 = obj2.GetComponent<Rock>();
                rock2.mag = -size;
                rock2.enabled = true;
            }
            yield return new WaitForSeconds(0.04f);
            Dust.SetActive(false);
            count++;
        }
        enumerators[1] = null;
        StartCoroutine(NextAttack(2));
    }

    IEnumerator Fire()
    {
        yield return new WaitForSeconds(1.5f);
        WaitForSeconds WfS = new WaitForSeconds(1);
        for (int n = 4; n < 7; n++)
        {
            ChangeSprite(1);
            yield return WfS;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[2]);
            // Volleys n = 4, 5 and 6 fire 5, 6 and 7 bullets 20° apart around 0°: -40 to 40, -50
            // to 50 and -60 to 60.
            for (float m = (float)n / -2; m <= n / 2f; m++)
            {
                float rot = m * 20;
                PP.ReturnObj(mousePosi + trans.position, Quaternion.Euler(0, 0, rot), 0, BulletIndexes[1]);
            }
        }
        ChangeSprite(0);
        enumerators[2] = null;
        StartCoroutine(NextAttack(2));
    }

    IEnumerator RockLaser()
    {
        yield return new WaitForSeconds(1);
        // Howl(3) stops this same iterator for the 1.5 s howl and then restarts it.
        StartCoroutine(Howl(3));
        yield return new WaitForSeconds(0.5f);
        for (int n = 0; n < 16; n++)
        {
            Vector2 PosiPlyVec2 = new Vector2(Random.Range(-7.8f, 7.8f), Random.Range(-9f, 6.5f));
            Vector3 vec3 = PosiPlyVec2;
            // The z term uses the random y from before the 5-unit lift, so lower points get a
            // smaller z.
            vec3 += new Vector3(0, 5, vec3.y * 0.01f);

            // Laser point objects in LaserPoints are reused by position; only missing ones are
            // instantiated.
            if(LaserPoints.Count > n)
            {
                LaserPoints[n].transform.position = vec3;
                LaserPoints[n].SetActive(true);
            }
            else
            {
                LaserPoints.Add(Instantiate(LaserPointsRock, vec3, trans.rotation));
            }
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(1);
        // Moves to x = ±9 on the player's side in 100 steps of 0.01 s.
        int laserstart = Player.transform.position.x < 0 ? -9 : 9;
        float time = 0;
        WaitForSeconds WfS = new WaitForSeconds(0.01f);
        while (time < 1f)
        {
            time += 0.01f;
            trans.position = new Vector3(laserstart * time, FixedY);
            yield return WfS;
        }
        yield return new WaitForSeconds(0.5f);
        // LaserCharge stops this iterator through its 1 s charge and 0.5 s pause, then restarts it
        // once the beam object is shown.
        StartCoroutine(LaserCharge(1f, 3));
        yield return new WaitForSeconds(0.5f);
        time = -4;
        WfS = new WaitForSeconds(0.02f);
        // time runs from -4 to 2.5, so x goes from laserstart to -0.625 × laserstart (for example,
        // 9 to about -5.6) over 325 steps.
        while (time < 2.5f)
        {
            time += 0.02f;
            trans.position = new Vector3(laserstart / -4f * time, FixedY);
            yield return WfS;
        }
        EndLaser();
        yield return new WaitForSeconds(0.5f);
        ChangeSprite(0);
        enumerators[3] = null;
        StartCoroutine(NextAttack(2));
    }

    IEnumerator Laser()
    {
        yield return new WaitForSeconds(1);
        animator.SetTrigger("Laser");
        yield return new WaitForSeconds(1.5f);
        CameraAnim.SetTrigger("Damaged");
        for (int n = 0; n < 12; n++)
        {
            // Twelve rows run from y = 7 down to -11.7 in steps of 1.7, mirrored at x = -10 and
            // 10, then lifted 5 units.
            Vector2 PosiPlyVec2 = new Vector2(-10, 7 - 1.7f * n);
            Vector3 vec3 = PosiPlyVec2;
            vec3 += new Vector3(0, 5, vec3.y * 0.01f);
            Vector2 PosiPlyVec22 = new Vector2(10, 7 - 1.7f * n);
            Vector3 vec32 = PosiPlyVec22;
            vec32 += new Vector3(0, 5, vec3.y * 0.01f);


            // Each row fills the pair at 2n and 2n + 1; an existing pair is reused when the list
            // already holds slot 2n.
            if (LaserPoints.Count > n * 2)
            {
                LaserPoints[2 * n].transform.position = vec3;
                LaserPoints[2 * n + 1].transform.position = vec32;
                LaserPoints[2 * n].SetActive(true);
                LaserPoints[2 * n + 1].SetActive(true);
            }
            else
            {
                LaserPoints.Add(Instantiate(LaserPointsRock, vec3, trans.rotation));
                LaserPoints.Add(Instantiate(LaserPointsRock, vec32, trans.rotation));
            }
            // Parenting to the hands makes each row follow the hand transforms.
            LaserPoints[2 * n].transform.parent = Hands[1];
            LaserPoints[2 * n + 1].transform.parent = Hands[0];
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(3.3f);
        StartCoroutine(LaserCharge(6f,4));
        yield return null;
        yield return new WaitForSeconds(3f);
        // Points are released one per frame and unparented so they stop following the hands.
        foreach(GameObject laser in LaserPoints)
        {
            laser.GetComponent<TRex_LaserRock>().Destroied();
            laser.transform.parent = null;
            yield return null;
        }
        EndLaser();
        yield return new WaitForSeconds(0.5f);
        ChangeSprite(0);
        enumerators[4] = null;
        StartCoroutine(NextAttack(2));
    }

    IEnumerator LaserCharge(float chargeTime,int stopCoroutineIndex)
    {
        // Pauses the attack iterator in enumerators[stopCoroutineIndex]; it resumes from the same
        // point once the beam object is active.
        StopCoroutine(enumerators[stopCoroutineIndex]);
        ChangeSprite(1);
        laserObjs[0].SetActive(true);
        // Particles emit at 20 per second during the charge and stop for the 0.5 s before the
        // beam.
        module.rateOverTime = 20;
        yield return new WaitForSeconds(chargeTime);
        module.rateOverTime = 0;
        yield return new WaitForSeconds(0.5f);
        laserObjs[0].SetActive(false);
        laserObjs[1].SetActive(true);
        StartCoroutine(enumerators[stopCoroutineIndex]);
        CameraAnim.SetTrigger("Damaged");
        SingletonMonoBehaviour<AudioManager>.Instance.SetSE(clips[1]);
    }

    void EndLaser()
    {
        laserObjs[1].GetComponent<LaserEffect>().SizeSpeed = -5;
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE();
    }
    public void StartHowl() 
    {
        StartCoroutine(Howl());
    }

    /// <summary>
    /// With index ≥ 0, the attack iterator in that slot is paused for the 1.5 s howl and restarted
    /// afterwards; the default -1 only plays the howl.
    /// </summary>
    IEnumerator Howl(int index = -1)
    {
        if (index >= 0)
        {
            StopCoroutine(enumerators[index]);
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[0]);
        HowlObj.SetActive(true);
        ChangeSprite(1);
        CameraAnim.SetBool("Shaking", true);
        yield return new WaitForSeconds(1.5f);
        mat.SetFloat("Interval", 100);
        ChangeSprite(0);
        HowlObj.SetActive(false);
        CameraAnim.SetBool("Shaking", false);
        if (index >= 0)
        {
            StartCoroutine(enumerators[index]);
        }
    }
}
