/*
 * Runs a boss's attack cycle as a chain of coroutines. NextAttack walks the boss to a spot, picks
 * an attack by lottery and starts it. Each attack ends by starting NextAttack again and nulling
 * its own slot in enumerators, so it is not picked twice in one cycle. BossBasic.RemaindedBar
 * decides which attacks are offered and indexes the per-phase amount arrays. The ring sequence
 * Circle, Circle2 and Circle3 shares currentCircleAmount and BMs with Update, where a charged
 * burst dash breaks the outermost ring and causes a brief hit stop. DisActivate halts every
 * coroutine and plays the death sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElfkoAttack : MonoBehaviour
{

    private PoolParent PP;
    private BossBasic BB;
    private DirectionSprite SDS;
    private Animator animator;

    public AudioClip[] clips;

    [SerializeField]
    private LaserParent WideTimingBar;
    [SerializeField]
    private AimLine AimLine;
    [SerializeField]
    private TestRotate TrunTable;

    private SpriteRenderer Dark;
    [SerializeField]
    private Transform lightObj;
    private PlayerMove Player;

    /// <summary>
    /// One unstarted coroutine per attack, in lottery index order. ResetEnumerators replaces the
    /// array with fresh iterators because a finished IEnumerator cannot be run again.
    /// </summary>
    private IEnumerator[] enumerators = new IEnumerator[4];

    private int[] BulletIndexes;

    /// <summary>
    /// Index of the attack picked last, which the next draw excludes. Starting at 2 keeps Asteroid
    /// out of the first draw.
    /// </summary>
    private int lastAttack = 2;

    private IEnumerator circleEnum;

    private Transform trans;

    private ParticleSystem.EmissionModule module;

    /// <summary>
    /// One threshold per attack: the lottery offers an attack only while RemaindedBar is at or
    /// below its value.
    /// </summary>
    [SerializeField] //左二つ<=今の体力 
    private int[] attacks;

    [SerializeField]
    private int[] RapidAmount;

    [SerializeField]
    private Color DarkColor;

    [SerializeField]
    private int[] AsteroidAmount;

    [SerializeField]
    private float[] AsteroidWaitTime;

    /// <summary>
    /// Delays between falling asteroids, recorded by Asteroid so AsteroidSE can play one sound per
    /// asteroid with the same spacing.
    /// </summary>
    private float[] asteroidInterval;

    [SerializeField]
    private int circle;

    [SerializeField]
    private Color[] circleColors;
    /// <summary>
    /// One list of bullets per ring, with ring 0 innermost. The outermost ring still standing is at
    /// index currentCircleAmount - 1.
    /// </summary>
    private List<BulletMove>[] BMs;
    /// <summary>
    /// Rings still standing. Update, Circle2 and Circle3 all read it, and it drops by one for each
    /// ring broken or fired.
    /// </summary>
    private int currentCircleAmount;
    /// <summary>
    /// Real seconds left of the hit stop. It is counted with unscaledDeltaTime because timeScale is
    /// 0 meanwhile.
    /// </summary>
    private float hitStopTime;
    /// <summary>
    /// True from the start of Circle3 until its ring is fired. Update stops circleEnum only while
    /// this is set.
    /// </summary>
    private bool isProccesingCircle3;
    private IBulletOption bulletOption;

    void Start()
    {
        bulletOption = WideTimingBar.GetComponentInChildren<IBulletOption>();
        Player = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerMove>();
        PP = GetComponent<Enemy>().EE.GetComponent<PoolParent>();
        BB = GetComponent<BossBasic>();
        SDS = GetComponent<DirectionSprite>();
        animator = GetComponent<Animator>();
        BulletIndexes = Resources.Load<EnemyData>("EnemyData").EnemyList[4].bulletIndexes;
        ResetEnumerators();

        // Prepared ahead so that Update and Circle2 start or stop the same iterator instance.
        circleEnum = Circle3();

        ParticleSystem ParS = GetComponent<ParticleSystem>();
        module = ParS.emission;

        trans = transform;

        // Overlay that Asteroid darkens. It is found by child position, so the hierarchy order
        // matters.
        Dark = transform.GetChild(3).GetComponent<SpriteRenderer>();

        StartCoroutine(NextAttack(2));
    }

    void Update()
    {
        bulletOption.BulletOption();
        if (hitStopTime > 0)
        {
            hitStopTime -= Time.unscaledDeltaTime;
            if (hitStopTime <= 0)
            {
                Time.timeScale = 1;
            }
        }

        // A ring breaks when the player is in a burst dash, has a charge level at least equal to
        // the ring count, and is within about one ring of the outermost ring. Example with 3
        // rings: the limit is (1.2 + 3)² = 17.64, so any squared distance under 17.84 (about 4.22
        // units) counts, while that ring was spawned at radius 3.5.
        if (currentCircleAmount > 0)
        {
            //体感1個分大きくしてる
            if ((trans.position - Player.transform.position).sqrMagnitude - 0.2f < (1.2f + currentCircleAmount) * (1.2f + currentCircleAmount)
                && Player.motionState == PlayerMove.DashState.burst
                && Player.ReturnChargeLevel() >= currentCircleAmount)
            {

                DeleteOneCircle();

                // Freezes the game for 0.1 real seconds; the block above restores timeScale 1 when
                // hitStopTime runs out.
                Time.timeScale = 0;
                hitStopTime = 0.1f;

                currentCircleAmount--;
                Debug.Log("currentCircleAmount" + currentCircleAmount);
                // Breaking the last ring while Circle3 aims and charges ends the sequence here.
                // The stopped iterator is replaced so a later round starts fresh. Outside Circle3,
                // Circle2 sees the zero count itself.
                if (currentCircleAmount == 0 && isProccesingCircle3)
                {
                    Debug.Log("StopCoroutine");
                    StopCoroutine(circleEnum);
                    isProccesingCircle3 = false;
                    circleEnum = null;
                    circleEnum = Circle3();
                    AimLine.gameObject.SetActive(false);
                    StartCoroutine(NextAttack(1));
                    
                }
            }
        }
    }

    private void DeleteOneCircle()
    {
        // Removes the outermost live ring. The list is swapped for an empty one, so Circle3's
        // later loops over this index touch nothing.
        foreach (BulletMove BM in BMs[currentCircleAmount - 1])
        {
            BM.transform.SetParent(null);
            BM.gameObject.SetActive(false);
        }
        BMs[currentCircleAmount - 1] = new List<BulletMove>();
    }

    private void ResetEnumerators()
    {
        enumerators = new IEnumerator[] { RapidFire(), Wide(), Asteroid() };
    }

    private int LottelyAttackPattern()
    {
        Debug.Log("Lottey");
        List<int> count = new List<int>();

        // Example: with RemaindedBar 2, an attack whose threshold is 3 qualifies and one whose
        // threshold is 1 does not. A null slot means that attack has already run this cycle.
        for (int i2 = 0; i2 < attacks.Length; i2++)
        {
            if (BB.RemaindedBar <= attacks[i2] && lastAttack != i2 && enumerators[i2] != null)
            {
                count.Add(i2);
            }
        }

        // When no attack is eligible, all slots are refilled and the draw runs again.
        if (count.Count == 0)
        {
            ResetEnumerators();
            return LottelyAttackPattern();
        }
        else
        {
            int lottery = count[Random.Range(0, count.Count)];
            lastAttack = lottery;

            return lottery;
        }
    }


    IEnumerator NextAttack(int waitTime = 0)
    {

        yield return new WaitForSeconds(waitTime);

        int index = LottelyAttackPattern();

        float time = 0;
        Vector3 startPosi = trans.position;
        // RapidFire (index 0) always starts from the origin; the other attacks start from a random
        // position.
        Vector3 endPosi = (index == 0 ? Vector2.zero : RandomPosition.ReturnRandomPosition());
        Vector3 direction = endPosi - startPosi;

        // Angle of the vector from the destination back to the start, wrapped into [0, 360) for
        // the sprite picker.
        float angle = Mathf.Atan2(direction.y, direction.x) * 180 / Mathf.PI + 180;

        angle = Mathf.Repeat(angle, 360);

        SDS.ChangeSpriteByAngle(angle, 4);

        SDS.changeFirstIndex = false;
        SDS.enabled = true;
        animator.SetBool("Move", true);

        while (time < 1)
        {
            // The boss moves a fixed 0.04 units every 0.01 s whatever the distance, so a distance
            // of 8 takes 200 steps.
            time += 0.04f / direction.magnitude;

            trans.position = startPosi + direction * time;

            yield return new WaitForSeconds(0.01f);
        }
        SDS.enabled = false;
        animator.SetBool("Move", false);

        yield return new WaitForSeconds(1);

        SDS.changeFirstIndex = true;

        // Starts the iterator stored in this slot; the attack clears that slot itself.
        StartCoroutine(enumerators[index]);
    }

    IEnumerator RapidFire()
    {
        //aim
        SDS.SetRotationReferenceTransform(AimLine.transform);
        // Turning speed of the aim line during this attack; Circle3 uses 40.
        AimLine.aimAngleSpeed = 60;
        AimLine.enabled = true;

        trans.position = Vector3.zero;
        yield return new WaitForSeconds(1);

        // The particle burst runs for one second as a charge-up cue.
        module.rateOverTime = 50f;
        animator.SetBool("Power", true);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[2]);
        yield return new WaitForSeconds(1);
        module.rateOverTime = 0;

        yield return new WaitForSeconds(1f);
        animator.SetBool("Power", false);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[3]);

        SDS.enabled = true;
        SDS.ChangeFirstIndexAndSprite(8, 0);

        //ここまで

        int amount = RapidAmount[BB.RemaindedBar - 1];

        // This local list shadows the BMs field, so these bullets take no part in ring breaking.
        // The amount above is chosen by phase, so RemaindedBar must be at least 1.
        List<BulletMove> BMs = new List<BulletMove>();

        for (int i = 0; i < amount; i++)
        {
            // The angle is computed in integer arithmetic before it becomes a float, so with 7
            // bullets the second sits at 51° rather than 51.43°. Each bullet is rotated by angle -
            // 90 and placed at radius 1.5.
            float angle = 360 * i / amount;
            float x = Mathf.Cos(angle * Mathf.Deg2Rad);
            float y = Mathf.Sin(angle * Mathf.Deg2Rad);

            GameObject obj = PP.ReturnObj(trans.position + new Vector3(x, y) * 1.5f, Quaternion.Euler(0, 0, angle - 90), 0, BulletIndexes[0]);

            // Each bullet is parented to the turntable, so it moves with that transform until it
            // is fired.
            obj.transform.parent = TrunTable.transform;

            obj.SetActive(true);
            BMs.Add(obj.GetComponent<BulletMove>());
        }

        yield return new WaitForSeconds(0.8f);

        // Points the aim line along the player-to-boss vector before showing it.
        Vector3 direction = new Vector3(0, 0, Mathf.Atan2(trans.position.y - Player.transform.position.y, trans.position.x - Player.transform.position.x) * Mathf.Rad2Deg);

        AimLine.transform.rotation = Quaternion.Euler(direction);
        AimLine.gameObject.SetActive(true);
        SDS.ChangeSprite(0);

        yield return new WaitForSeconds(0.15f);

        animator.SetBool("Charging", true);

        yield return new WaitForSeconds(0.85f);

        animator.SetBool("Charging", false);

        // Fires the ring one bullet at a time from the boss, along the aim line's current angle.
        // Each shot takes 2 × 1.8 / amount seconds, so the volley lasts 3.6 s for any amount; with
        // 12 bullets that is 0.3 s per bullet.
        foreach (BulletMove BM in BMs)
        {
            SDS.ChangeSprite(1);

            yield return new WaitForSeconds(1.8f / amount);
            Quaternion rota = Quaternion.Euler(0, 0, AimLine.transform.rotation.eulerAngles.z + 90);

            BM.transform.position = trans.position;
            BM.transform.rotation = rota;
            BM.transform.SetParent(null);
            BM.speed = 30;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[0]);
            SDS.ChangeSprite(3);
            yield return new WaitForSeconds(1.8f / amount);
        }
        SDS.enabled = false;
        AimLine.gameObject.SetActive(false);
        StartCoroutine(NextAttack(2));
        // Cleared after NextAttack starts but before its lottery runs, since NextAttack first
        // waits 2 seconds.
        enumerators[0] = null;
    }

    IEnumerator Wide()
    {
        SDS.SetRotationReferenceTransform(WideTimingBar.transform);

        yield return new WaitForSeconds(2);

        // Child 1 of the bar holds the arrows, so they turn with the bar once it is aimed.
        Transform arrowParent = WideTimingBar.transform.GetChild(1);

        SDS.enabled = true;

        for (int i = 0; i < 3; i++)
        {

            AimLine.enabled = true;


            // Reset to 0 first so the arrow offsets below are laid out in the bar's unrotated
            // frame.
            WideTimingBar.transform.rotation = Quaternion.Euler(0, 0, 0);

            for (int i2 = 0; i2 < 2; i2++)
            {
                // Round 0 spawns one arrow at y offset 0, because the i2++ below ends the inner
                // loop. Rounds 1 and 2 spawn a pair at ±0.25 × i, for example -0.5 and +0.5 in
                // round 2.
                GameObject obj = PP.ReturnObj(new Vector3(-1, 0.25f * i * (-1 + 2 * i2), 0) + arrowParent.position, Quaternion.Euler(0, 0, 0), 1, BulletIndexes[1]);

                Debug.Log(obj.transform.position);
                obj.transform.SetParent(arrowParent);
                obj.transform.localRotation = Quaternion.Euler(0, 0, 90);
                obj.SetActive(true);

                if (i == 0)
                {
                    i2++;
                }
            }

            // Waits one frame before aiming the bar at the player.
            yield return null;

            WideTimingBar.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(trans.position.y - Player.transform.position.y, trans.position.x - Player.transform.position.x) * Mathf.Rad2Deg);
            WideTimingBar.enabled = true;
            WideTimingBar.gameObject.SetActive(true);
            SDS.ChangeSprite(0);

            yield return new WaitForSeconds(0.15f);

            animator.SetBool("Charging", true);

            yield return new WaitForSeconds(1.25f);
            AimLine.enabled = false;

            animator.SetBool("Charging", false);
            SDS.ChangeSprite(3);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[1]);

            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(1);

            WideTimingBar.gameObject.SetActive(false);
        }
        SDS.enabled = false;

        StartCoroutine(NextAttack(0));
        // NextAttack(0) still yields once before its lottery, so this slot is already null when
        // the draw runs.
        enumerators[1] = null;
    }
    IEnumerator Asteroid()
    {
        yield return new WaitForSeconds(1.5f);

        SDS.ChangeFirstIndexAndSprite(8, 2);
        SDS.enabled = true;
        float colorTime = 0;
        WaitForSeconds WfS = new WaitForSeconds(0.01f);
        // Fades the overlay in and grows the light to scale 8 over 50 steps, each at least 0.01 s
        // long.
        while (colorTime < 1)
        {
            lightObj.localScale = new Vector3(8, 8, 1) * colorTime;

            Dark.color = DarkColor * colorTime;

            colorTime += 0.02f;
            yield return WfS;
        }

        Dark.color = DarkColor;
        lightObj.localScale = new Vector3(8, 8, 1);


        int amount = AsteroidAmount[BB.RemaindedBar - 1];

        WfS = new WaitForSeconds(0.1f);

        for (int i = 0; i < amount; i++)
        {
            // The integer overload gives a whole-number tilt from -15 to 14 degrees.
            float x = Random.Range(-15, 15);

            GameObject obj = PP.ReturnObj(trans.position + new Vector3(0, 1.5f), Quaternion.Euler(0, 0, x), 0, BulletIndexes[3]);

            yield return null;//コライダー切るため入れてる

            obj.GetComponent<BoxCollider2D>().enabled = false;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[0]);
            // The light shrinks with each shot and reaches 0 on the last one; with 4 shots the
            // scale goes 6, 4, 2, 0.
            lightObj.localScale = new Vector3(8, 8, 1) * (1 - (i + 1) * 1f / amount);

            yield return WfS;
        }

        yield return new WaitForSeconds(1);

        // The next attack begins while this coroutine keeps running to drop the asteroids. Because
        // lastAttack is 2, that draw cannot pick Asteroid, even though its slot is cleared only at
        // the very end.
        StartCoroutine(NextAttack(0));

        yield return new WaitForSeconds(AsteroidWaitTime[BB.RemaindedBar - 1]);

        // AsteroidSE waits 1.72 s before it reads asteroidInterval, so allocating the array just
        // after starting it is early enough.
        StartCoroutine(AsteroidSE(amount));


        asteroidInterval = new float[amount];

        for (int i = 0; i < amount; i++)
        {
            // Whole-number positions from -9 to 8 on each axis.
            float x = Random.Range(-9, 9);
            float y = Random.Range(-9, 9);

            GameObject obj = PP.ReturnObj(new Vector2(x, y), Quaternion.Euler(40, 0, 0), 2, BulletIndexes[2]);

            float interval = Random.Range(0.1f, 0.3f);
            asteroidInterval[i] = interval;
            yield return new WaitForSeconds(interval);
        }
        SDS.enabled = false;
        enumerators[2] = null;
    }

    IEnumerator AsteroidSE(int amount)
    {
        // Replays the spawn timing 1.72 s late, so each interval is written that long before it is
        // read.
        yield return new WaitForSeconds(0.72f + 1);

        for (int i = 0; i < amount; i++)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[4]);

            yield return new WaitForSeconds(asteroidInterval[i]);
        }

        float colorTime = 1;
        WaitForSeconds WfS = new WaitForSeconds(0.02f);
        // Fades the overlay out in 25 steps, then sets it to clear to remove any floating-point
        // remainder.
        while (colorTime > 0)
        {

            Dark.color = DarkColor * colorTime;
            colorTime -= 0.04f;
            yield return WfS;
        }

        Dark.color = Color.clear;
    }

    IEnumerator Circle()
    {
        SDS.SetRotationReferenceTransform(AimLine.transform);

        module.rateOverTime = 50f;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[2]);
        animator.SetBool("Power", true);
        yield return new WaitForSeconds(1);
        module.rateOverTime = 0;


        animator.SetBool("Power", false);

        yield return new WaitForSeconds(1.5f);

        SDS.enabled = true;
        SDS.ChangeFirstIndexAndSprite(8, 0);

        // Ring i2 holds 18 + 6 × i2 bullets at radius i2 + 1.5. For example, ring 0 has 18 bullets
        // at 1.5 and ring 2 has 30 at 3.5.
        BMs = new List<BulletMove>[circle];

        WaitForSeconds WfS = new WaitForSeconds(0.6f);
        for (int i2 = 0; i2 < circle; i2++)
        {

            BMs[i2] = new List<BulletMove>();

            for (int i = 0; i < 18 + 6 * i2; i++)
            {
                float angle = 360f * i / (18 + 6 * i2);
                float x = Mathf.Cos(angle * Mathf.Deg2Rad);
                float y = Mathf.Sin(angle * Mathf.Deg2Rad);

                GameObject obj = PP.ReturnObj(trans.position + new Vector3(x, y) * (i2 + 1.5f), Quaternion.Euler(0, 0, angle - 90), 0, BulletIndexes[0]);

                obj.transform.parent = TrunTable.transform;

                obj.SetActive(true);
                BMs[i2].Add(obj.GetComponent<BulletMove>());
            }

            yield return null;

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[3]);

            foreach (BulletMove BM in BMs[i2])
            {
                BM.GetComponent<SpriteRenderer>().color = circleColors[i2];
            }
            yield return WfS;
        }

        yield return new WaitForSeconds(1);

        // Turns on the ring-breaking check in Update and hands over to Circle2, which is started
        // by name.
        currentCircleAmount = circle;
        StartCoroutine("Circle2");

        enumerators[3] = null;
    }

    IEnumerator Circle2()
    {
        float time = 0;
        Vector2 startPosi = trans.position;
        Vector2 Direction = Player.transform.position - trans.position;
        // Sprite angle of the vector from the player back to the boss, moved into [0, 360).
        float angle = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg + 180;

        angle = angle < 0 ? angle + 360 : angle;

        SDS.ChangeSpriteByAngle(angle, 4);

        yield return new WaitForSeconds(0.7f);

        animator.SetBool("Move", true);

        WaitForSeconds WfS = new WaitForSeconds(0.01f);

        while (time < 1)
        {
            time += 0.01f;

            // Quadratic ease-in over 100 steps: after half the steps the boss has covered a
            // quarter of the way. It ends at the player's position from when Circle2 began.
            trans.position = startPosi + Direction * time * time;

            yield return WfS;
        }

        animator.SetBool("Move", false);

        // Rings may have been broken in Update during the dash.
        if (currentCircleAmount == 0)
        {
            StartCoroutine(NextAttack(1));
        }
        else
        {
            StartCoroutine(circleEnum);
        }
    }

    IEnumerator Circle3()
    {
        isProccesingCircle3 = true;

        AimLine.enabled = true;

        SDS.SetRotationReferenceTransform(AimLine.transform);
        AimLine.aimAngleSpeed = 40;

        Vector3 direction = new Vector3(0, 0, Mathf.Atan2(trans.position.y - Player.transform.position.y, trans.position.x - Player.transform.position.x) * Mathf.Rad2Deg);

        AimLine.transform.rotation = Quaternion.Euler(direction);
        AimLine.gameObject.SetActive(true);
        SDS.ChangeSprite(0);

        yield return new WaitForSeconds(0.15f);

        animator.SetBool("Charging", true);

        yield return new WaitForSeconds(1.25f);

        AimLine.enabled = false;

        // Once aiming stops, the whole outermost ring turns to one heading: the aim line's angle
        // plus 90.
        Quaternion rota = Quaternion.Euler(0, 0, AimLine.transform.rotation.eulerAngles.z + 90);

        foreach (BulletMove BM in BMs[currentCircleAmount - 1])
        {
            BM.transform.SetParent(null);
            BM.transform.rotation = rota;
        }

        // The launch delay grows with the ring count, for example 0.9 s with 3 rings left.
        yield return new WaitForSeconds(currentCircleAmount * 0.3f);

        animator.SetBool("Charging", false);
        SDS.ChangeSprite(3);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clips[0]);

        foreach (BulletMove BM in BMs[currentCircleAmount - 1])
        {
            
            BM.speed = 20;
        }
        AimLine.gameObject.SetActive(false);
        // From this point on, Update no longer stops this coroutine.
        isProccesingCircle3 = false;

        yield return new WaitForSeconds(2);
        circleEnum = null;
        // A fresh iterator for the next round, since this one cannot be restarted.
        circleEnum = Circle3();
        // The fired ring counts as gone; any remaining rings loop back through Circle2.
        currentCircleAmount--;

        if (currentCircleAmount > 0)
        {
            StartCoroutine("Circle2");
        }
        else
        {
            StartCoroutine(NextAttack(0));
        }
    }

    /// <summary>
    /// Re-enables the component, and with it Update's hit stop and ring check.
    /// </summary>
    public void Activate()
    {
        enabled = true;
    }

    /// <summary>
    /// Stops every attack coroutine and hides the effects. Killed is started after
    /// StopAllCoroutines so that it keeps running.
    /// </summary>
    public void DisActivate()
    {
        StopAllCoroutines();

        module.enabled = false;
        AimLine.gameObject.SetActive(false);
        Dark.gameObject.SetActive(false);
        WideTimingBar.gameObject.SetActive(false);

        StartCoroutine("Killed");
    }
    /// <summary>
    /// Plays the death trigger, then after 1 s shows the final sprite and disables the component.
    /// The closing StopAllCoroutines also ends this coroutine.
    /// </summary>
    private IEnumerator Killed()
    {
        SDS.enabled = false;
        animator.SetBool("Move", false);
        animator.SetTrigger("Killed");

        yield return new WaitForSeconds(1);
        SDS.enabled = true;
        SDS.ChangeFirstIndexAndSprite(8, 1);
        enabled = false;

        StopAllCoroutines();
    }
}
