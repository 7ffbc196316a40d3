/*
 * Exercises enemy behaviour in a live Unity scene: damage and element scaling, death rewards, the
 * movement and attacks of each enemy kind, and enemy bullets and hazards. World builds the shared
 * scene (audio manager, hero, coin pool, and the enemy manager with its bullet pool) and keeps
 * references in the SE, Hero and EE fields. Foe, Butterbur, SlimeFloor and Fish then place enemies
 * into that scene. Tests advance time with Run and read results from the played-clip list, tagged
 * active objects and component state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Host
{
    /// <summary>
    /// World hands this one audio source to the audio manager as its SE, BGM_intro and BGM_loop
    /// source; Hits and LastSE read its Played list.
    /// </summary>
    AudioSource SE;
    GameObject Hero;
    EnemyManager EE;
    /// <summary>
    /// Given to the hero's PlayerTime as clip_damaged, so each play of this exact clip counts as
    /// one hit on the hero.
    /// </summary>
    readonly AudioClip Hurt = AudioClip.Create("hurt", 1, 1, 1, false);

    /// <summary>
    /// Loaded at each access rather than kept in a field; SlimeFloor writes a prefab into its first
    /// entry, and Foe reads element magnitudes from it.
    /// </summary>
    static EnemyData Data => Resources.Load<EnemyData>("EnemyData");

    /// <summary>
    /// Root objects start inactive, so no component's Awake or OnEnable runs before the test has
    /// wired its fields and called SetActive(true). Children start active and come alive together
    /// with their parent.
    /// </summary>
    static GameObject Off(string name, Transform parent, params Type[] parts)
    {
        var go = new GameObject(name);
        go.SetActive(parent != null);
        go.transform.SetParent(parent);
        Array.ForEach(parts, t => go.AddComponent(t));
        return go;
    }

    void World(params int[] kinds)
    {
        Save();
        // StageManager.timeScale is static, so each world sets it back to 1.
        StageManager.timeScale = 1;
        var audio = Off("Audio", null, typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioManager));
        SE = audio.GetComponent<AudioSource>();
        // Each Set names a field and returns the same component, which lets the three assignments
        // nest. One AudioSource serves SE and both BGM fields, and the manager is activated only
        // after all three are set.
        Set(Set(Set(audio.GetComponent<AudioManager>(), "SE", SE), "BGM_intro", SE), "BGM_loop", SE).gameObject.SetActive(true);
        Hero = Make("Hero", typeof(CircleCollider2D), typeof(Animator), typeof(PlayerTime));
        Hero.tag = "Player";
        Hero.layer = 9;
        // Away parks the hero at (30, 30), clear of the enemies that tests place near the origin.
        Away();
        var time = Set(Set(Hero.GetComponent<PlayerTime>(), "CameraAnim", Hero.GetComponent<Animator>()), "clip_damaged", Hurt);
        // PlayerTime gets the hero's own Animator and the Hurt clip and is then disabled, so its
        // per-frame methods do not run.
        time.enabled = false;
        var coins = Off("Coins", null, typeof(PoolParent), typeof(CoinPool));
        coins.tag = "CoinPool";
        var coin = Prefab("Coin");
        coin.tag = "Coin";
        // Five pool entries all reference the same coin prefab, matching poolAmount 5. The coin
        // pool object is activated only after this.
        Set(coins.GetComponent<PoolParent>(), "poolAmount", 5).poolObj = new[] { coin, coin, coin, coin, coin };
        coins.SetActive(true);
        var enemies = Off("Enemies", null, typeof(PoolParent), typeof(EnemyBulletPool), typeof(EnemyManager));
        enemies.tag = "EnemyEmitter";
        var bullet = Prefab("Bullet", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(BulletMove));
        bullet.tag = "Bullet";
        bullet.GetComponent<BulletMove>().isBasicBullet = true;
        // The enemy pool is marked as a bullet pool with one basic bullet prefab. The prefab
        // carries both a circle and a box collider because the bullet data picks the shape (see
        // EnemyBulletsShapeFromDataAndHurtTheHero).
        Set(enemies.GetComponent<PoolParent>(), "isBulletPool", true).poolObj = new[] { bullet };
        EE = enemies.GetComponent<EnemyManager>();
        Set(Set(Set(EE, "SkillItem", Prefab("Item", typeof(CatchPlayer))), "player", time), "CP", coins.GetComponent<CoinPool>());
        // The clips are named hit and parry because LastSE compares clip names. Everything is set
        // on the manager before it is activated.
        Set(EE, "clips", new[] { AudioClip.Create("hit", 1, 1, 1, false), AudioClip.Create("parry", 1, 1, 1, false) }).range = new Vector2(9, 9);
        enemies.SetActive(true);
        // The bullet pool is filled from the EnemyData entries of the requested kinds: World(2)
        // passes only kind 2's entry, and World() passes an empty list.
        enemies.GetComponent<EnemyBulletPool>().ResetEnemyBulletPool(kinds.Select(k => Data.EnemyList[k]).ToList());
    }

    Enemy Foe(int kind, float x, float y, params Type[] parts)
    {
        // Every foe prefab has a renderer, an Animator, NormalEnemyAttack and Enemy. Per-kind
        // components such as Slime or Shell are appended from parts.
        var prefab = Prefab("Foe", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy) }.Concat(parts).ToArray());
        var foe = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        foe.EE = EE;
        // The kind goes to both Enemy.index and NormalEnemyAttack.EnemyIndex, so both read the
        // same EnemyData entry.
        foe.index = foe.GetComponent<NormalEnemyAttack>().EnemyIndex = kind;
        // Every foe starts at 40 hit points, the baseline that the damage assertions subtract
        // from.
        foe.CurrentHp = 40;
        // Copies into the foe's existing array, which must be at least as long as the data array,
        // or CopyTo throws.
        Data.EnemyList[kind].elementMags.CopyTo(foe.elementMags, 0);
        return foe;
    }

    Enemy Butterbur(float x, float y)
    {
        var foe = Foe(2, x, y, typeof(Butterbur));
        // Butterbur needs a HealEffect child with life 1; the heal test later reads this child's
        // position.
        Set(Off("Heal", foe.transform, typeof(HealEffect)).GetComponent<HealEffect>(), "life", 1f);
        return foe;
    }

    Enemy[] SlimeFloor()
    {
        World();
        // Kind 0's prefab in the shared data is replaced before OnStageStart, so the manager
        // spawns slimes; the spawned enemies are read back from EE.enemies.
        Data.EnemyList[0].obj = Prefab("Slime", typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy), typeof(Slime));
        EE.OnStageStart();
        return EE.enemies.Select(e => e.GetComponent<Enemy>()).ToArray();
    }

    static GameObject[] Active(string tag) => GameObject.FindGameObjectsWithTag(tag);

    void Away() => Hero.transform.position = new Vector3(30, 30);

    /// <summary>
    /// Writes a fixed value into the Animator's m_StateTagHash field; the Butterbur test calls this
    /// before Teleport.
    /// </summary>
    static void Hold(Enemy foe) => Set(foe.GetComponent<Animator>(), "m_StateTagHash", -2082672713);

    /// <summary>
    /// Counts plays of the Hurt clip on SE, that is, how often the hero was damaged.
    /// </summary>
    int Hits => SE.Played.Count(c => c == Hurt);

    /// <summary>
    /// Name of the most recently played clip; Last throws if nothing has played yet.
    /// </summary>
    string LastSE => SE.Played.Last().name;

    [Fact]
    public void DamageScalesByElementKnocksBackAndReacts()
    {
        World(2);
        Enemy foe = Butterbur(8, 0);
        // One short step lets the new objects run their start-up before Damage is called.
        Run(0.02f);
        PlayerMove.Mags["Fire"] = 1.2f;
        // The Fire multiplier is raised only around this one hit. The hit comes from (7, 0)
        // against a foe at x = 8.
        foe.Damage(10, new Vector3(7, 0), 0);
        PlayerMove.Mags["Fire"] = 1;
        Run(1);

        // 40 - 18 = 22 is the baseline for the next two hits.
        Assert.Equal(40 - 18, foe.CurrentHp);
        Assert.Equal("hit", LastSE);
        Assert.True(foe.GetComponent<Animator>().GetBool("Move"));
        // The foe is knocked away from the hit point at x = 7: starting at x = 8, it ends between
        // 9 and 9.1 after one second, with its Animator's Move flag set.
        Assert.InRange(foe.transform.position.x, 9f, 9.1f);

        PlayerMove.Mags["Mac"] = 1.5f;
        PlayerMove.Mags["Light"] = 1.25f;
        // These two hits use element indices 1 and 2 with the Mac and Light multipliers raised.
        // They cost 4 and 8 points, taking 22 to 10.
        foe.Damage(3, Vector3.zero, 1, 0);
        foe.Damage(7, Vector3.zero, 2, 0);
        Assert.Equal(22 - 4 - 8, foe.CurrentHp);
    }

    [Fact]
    public void DeathRewardsOnceAndDestroysTheEnemy()
    {
        Enemy slime = SlimeFloor()[0];
        Run(0.02f);
        // The second lethal hit lands before the frame ends; the assertions check that it neither
        // counts the death again nor drops more coins.
        slime.Damage(100, Vector3.zero, 3);
        slime.Damage(100, Vector3.zero, 3);
        Run(0.02f);

        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see.
        Assert.True(slime.gameObject == null);
        Assert.Equal(2, EE.EnemyAmount);
        Assert.Equal(2, Active("Coin").Length);
    }

    [Fact]
    public void SlimeShootsAtTheHeroAndWandersOffTheEdges()
    {
        World(0);
        // The hero sits straight below the slime, 8 units down.
        Hero.transform.position = new Vector3(0, -8);
        Enemy foe = Foe(0, 0, 0, typeof(Slime));
        var left = Add<SlimeMove>();
        left.floorRange = new Vector2(9, 9);
        left.transform.position = new Vector3(-8, 0);
        // Ten more slimes start at the corner (-8, -8) of the 9 by 9 floor range; none may leave
        // through either edge.
        var corner = Enumerable.Range(0, 10).Select(_ => Add<SlimeMove>()).ToList();
        corner.ForEach(s => (s.floorRange, s.transform.position) = (new Vector2(9, 9), new Vector3(-8, -8)));
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Run(0.5f);

        // After 0.5 s the single bullet is about 2.5 units below the slime, on the line toward the
        // hero.
        Assert.True((new Vector3(0, -2.5f) - Assert.Single(Active("Bullet")).transform.position).magnitude < 0.1f);
        Assert.True(left.transform.position.x >= -8);
        Assert.All(corner, s => Assert.True(s.transform.position.x >= -8 && s.transform.position.y >= -8));
    }

    [Fact]
    public void ShellRingsOnTimeNotWhenDamagedAndPinchesClosed()
    {
        World(5);
        Enemy foe = Foe(5, 0, 0, typeof(CircleCollider2D), typeof(Shell));
        var attack = foe.GetComponent<NormalEnemyAttack>();
        // No attack trigger appears within the first 1.45 s, but one appears by about 6.55 s after
        // creation.
        Run(1.45f);
        Assert.False(foe.GetComponent<Animator>().GetBool("Attack"));
        Run(5.1f);
        Assert.True(foe.GetComponent<Animator>().GetBool("Attack"));
        // The trigger is cleared by hand so the next GetBool check can see it set again. Attack is
        // then called directly and gives a ring of 20 bullets.
        foe.GetComponent<Animator>().ResetTrigger("Attack");
        attack.Attack();
        Assert.Equal(20, Active("Bullet").Length);

        // This hit takes 40 to 30. Afterwards the trigger stays off for 2.9 s and is set by 6.1 s,
        // yet Attack then adds no bullets.
        foe.Damage(10, Vector3.zero, 3);
        Run(2.9f);
        Assert.False(foe.GetComponent<Animator>().GetBool("Attack"));
        Run(3.2f);
        Assert.True(foe.GetComponent<Animator>().GetBool("Attack"));
        attack.Attack();
        Assert.Empty(Active("Bullet"));

        var shell = foe.GetComponent<Shell>();
        // With the shell closed, a hit costs no hit points (still 30) and plays parry instead of
        // hit.
        shell.CloseShell();
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(30, foe.CurrentHp);
        Assert.Equal("parry", LastSE);
        // The hero steps onto the shell, off to x = 5 and back, in 0.05 s steps; only one Hurt
        // play is counted across the two contacts.
        foreach (float x in new[] { 0f, 5, 0 })
        {
            Hero.transform.position = new Vector3(x, 0);
            Run(0.05f);
        }
        Assert.Equal(1, Hits);

        // Reopening lets the same hit through: 30 to 20.
        shell.OpenShell();
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(20, foe.CurrentHp);
    }

    [Fact]
    public void UniHopsToTheHeroThenFiresFiveRings()
    {
        World(6);
        // The manager's PM sits at x = 4.5, nine units right of the Uni at -4.5. Disabling it
        // keeps its own Update from running.
        EE.PM = Add<PlayerMove>();
        EE.PM.enabled = false;
        EE.PM.transform.position = new Vector3(4.5f, 0);
        Enemy foe = Foe(6, -4.5f, 0, typeof(Uni));
        var uni = foe.GetComponent<Uni>();
        Run(0.02f);
        // The start-move state's OnStateEnter is called by hand, with a default state info and
        // layer 0, instead of through an Animator transition.
        ScriptableObject.CreateInstance<UniStartMove>().OnStateEnter(foe.GetComponent<Animator>(), default, 0);
        uni.PlayingAnime = true;
        for (int hop = 1; hop <= 3; hop++)
        {
            // Each pass sets time to 1 and runs a frame, after which the Uni has advanced 3 units:
            // to -1.5, then 1.5, then 4.5 (the PM's x). OnEndMoveAnime closes each hop.
            uni.time = 1;
            Run(0.02f);
            Assert.Equal(3f * hop - 4.5f, foe.transform.position.x, 3);
            uni.OnEndMoveAnime();
        }
        Run(0.9f);

        // 80 bullets, that is, five rings of 16.
        Assert.Equal(80, Active("Bullet").Length);
    }

    [Fact]
    public void BatLoopsFromWhereItStarts()
    {
        var bat = Add<Bat>();
        bat.transform.position = new Vector3(1, 1);
        // Sixty steps of 0.05 s record three seconds of positions.
        var seen = Enumerable.Range(0, 60).Select(i => { Run(0.05f); return bat.transform.position; }).ToList();

        // The path peaks 2 units right of and 1.2 units above the start (1, 1), so the loop is
        // placed relative to where the bat began.
        Assert.Equal(3, seen.Max(p => p.x), 1);
        Assert.Equal(2.2f, seen.Max(p => p.y), 1);
    }

    FishMove Fish(out SpriteRenderer eye, out GameObject rush)
    {
        // The fish is kind 7 with a capsule collider and a trail. Eye and Rush are children,
        // active in themselves.
        var fish = Foe(7, 0, 0, typeof(CapsuleCollider2D), typeof(TrailRenderer), typeof(FishMove)).GetComponent<FishMove>();
        eye = Off("Eye", fish.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        rush = Off("Rush", fish.transform);
        // eyeYellow and eyeRed get white and black, colors the assertions can tell apart; the five
        // Sets nest as in World.
        Set(Set(Set(Set(Set(fish, "Eye", eye), "eyeYellow", Color.white), "eyeRed", Color.black), "attackObj", rush), "TR", fish.GetComponent<TrailRenderer>());
        return fish;
    }

    /// <summary>
    /// Reads facing from the Y rotation: above 90 degrees counts as +1, otherwise -1. Tests
    /// multiply offsets by this to place the hero ahead.
    /// </summary>
    static int Heading(FishMove fish) => fish.transform.eulerAngles.y > 90 ? 1 : -1;

    [Fact]
    public void FishSearchesAndRushesWhereTheHeroWas()
    {
        World(7);
        FishMove fish = Fish(out SpriteRenderer eye, out GameObject rush);
        var animator = fish.GetComponent<Animator>();
        Run(0.02f);
        // The hero goes 5 units ahead along the heading and 1 below; aim keeps that point for the
        // rush check.
        Vector3 aim = Hero.transform.position = fish.transform.position + new Vector3(5 * Heading(fish), -1);
        fish.StartSearchMode();
        // Search mode fires three bullets and turns the eye to eyeRed at once; the Rotate flag
        // follows one frame later.
        Assert.Equal(3, Active("Bullet").Length);
        Assert.Equal(Color.black, eye.color);
        Run(0.02f);
        Assert.True(animator.GetBool("Rotate"));

        // The hero is moved away before the rush, so the fish must head for where the hero was,
        // not where it is now.
        Away();
        Vector3 from = fish.transform.position;
        fish.StartRush();
        Run(0.5f);
        Assert.True(rush.activeSelf);
        // In 0.5 s the fish covers 3 units along the line from its start toward aim, within 0.05.
        Assert.True((from + (aim - from).normalized * 3 - fish.transform.position).magnitude < 0.05f);
        fish.StopAttackModeOrSearchMode();
        Assert.False(rush.activeSelf);
        Assert.Equal(Color.white, eye.color);
    }

    [Fact]
    public void FishSeesTheHeroOnlyAheadWithinItsConeEitherWay()
    {
        World(7);
        foreach (int mag in new[] { -1, 1 })
        {
            // For each mag, offsets are mirrored by mag. 4 ahead and 1 up or down is seen; 4
            // behind is not, and neither is 4 ahead but 3 up, outside the cone.
            foreach ((float x, float y, bool sees) in new[] { (4f, 1f, true), (4f, -1f, true), (-4f, 1f, false), (4f, 3f, false) })
            {
                // A new fish per case keeps one case's search state out of the next.
                FishMove fish = Fish(out _, out _);
                Run(0.02f);
                // mag is overwritten after a first frame has run.
                Set(fish, "mag", mag);
                Hero.transform.position = fish.transform.position + new Vector3(x * mag, y);
                fish.StartSearchMode();
                Run(0.02f);
                Assert.Equal(sees, fish.GetComponent<Animator>().GetBool("Rotate"));
            }
        }
    }

    [Fact]
    public void FishSwimsASineAndWrapsAround()
    {
        World(7);
        FishMove fish = Fish(out _, out _);
        Run(1.5f);
        int mag = Heading(fish);
        // At 1.5 s, x = 1.05 * mag gives 0.7 units per second along the heading, and y = 0.7 *
        // sin(1.5) gives a sine of amplitude 0.7 in elapsed seconds.
        Assert.True((new Vector3(1.05f * mag, 0.7f * Mathf.Sin(1.5f)) - fish.transform.position).magnitude < 0.01f);

        // Put 9 units ahead, the fish disables its collider within 0.1 s. After 4 s more it is 12
        // to 13 units on the opposite side, and 6 s later its collider is back.
        fish.transform.position = new Vector3(9 * mag, 0);
        Run(0.1f);
        Assert.False(fish.GetComponent<CapsuleCollider2D>().enabled);
        Run(4);
        Assert.InRange(fish.transform.position.x * mag, -13f, -12f);
        Run(6);
        Assert.True(fish.GetComponent<CapsuleCollider2D>().enabled);
    }

    [Fact]
    public void ButterburHealsTheMostHurtNeverPastFull()
    {
        // Slime hit points are set directly. Healing 15 stops at 20, which the test treats as
        // full.
        Enemy[] slimes = SlimeFloor();
        Enemy bur = Butterbur(0, 0);
        var attack = bur.GetComponent<NormalEnemyAttack>();
        Run(0.02f);
        Hold(bur);
        // With every slime unhurt, Teleport and Attack leave the Butterbur in Butterbur_Wait: no
        // target, no heal.
        bur.GetComponent<Butterbur>().Teleport();
        attack.Attack();
        Assert.True(bur.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Butterbur_Wait"));

        slimes[0].CurrentHp = 15;
        slimes[1].CurrentHp = 8;
        Hold(bur);
        bur.GetComponent<Butterbur>().Teleport();
        // Slime 1 is the most hurt (8 against 15). The Butterbur lands one unit from it toward the
        // origin, at at - at.normalized.
        Vector3 at = slimes[1].transform.position;
        Assert.Equal(at - at.normalized, bur.transform.position);
        attack.Attack();
        // A heal adds 10: 8 to 18.
        Assert.Equal(18, slimes[1].CurrentHp);
        Run(0.5f);
        // After 0.5 s the HealEffect child sits on the healed slime.
        Assert.Equal(at, bur.GetComponentInChildren<HealEffect>().transform.position);

        bur.GetComponent<Butterbur>().Teleport();
        attack.Attack();
        // Slime 0, now the most hurt at 15, is healed only to 20, not 25.
        Assert.Equal(20, slimes[0].CurrentHp);

        // A target that dies before the heal leaves no stale bar for the next scan.
        (slimes[0].CurrentHp, slimes[1].CurrentHp) = (15, 8);
        Hold(bur);
        bur.GetComponent<Butterbur>().Teleport();
        UnityEngine.Object.Destroy(slimes[1].gameObject);
        Run(0.02f);
        attack.Attack();
        Hold(bur);
        bur.GetComponent<Butterbur>().Teleport();
        attack.Attack();
        Assert.Equal(20, slimes[0].CurrentHp);
    }

    [Fact]
    public void PoisonFlowerVinesAndFogVanishWithIt()
    {
        // Entries 3 and 4 of the bullet data get vine and fog prefabs before World, so the pool
        // built by World(1) uses them.
        var bullets = Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets;
        var vine = bullets[3].bulletObj = Prefab("Vine", typeof(SpriteRenderer), typeof(LaserParent), typeof(BulletMove));
        vine.tag = "Vine";
        // The vine root's BulletMove has life 1 and is disabled; the Body child carries its own
        // Vine and BulletMove.
        Set(vine.GetComponent<BulletMove>(), "life", 1f).enabled = false;
        // TimingBar is child 0 and Body child 1; the test later reads the body's BoxCollider2D by
        // that index.
        Set(vine.GetComponent<LaserParent>(), "TimingBar", Off("Bar", vine.transform, typeof(SpriteRenderer)).transform);
        Off("Body", vine.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Vine), typeof(BulletMove));
        (bullets[4].bulletObj = Prefab("Fog", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BulletMove))).tag = "Fog";
        World(1);
        Enemy foe = Foe(1, 0, 0, typeof(PoisonFlower));
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        GameObject[] vines = Active("Vine");
        Assert.Equal(2, vines.Length);
        var body = vines[0].transform.GetChild(1).GetComponent<BoxCollider2D>();
        // By 2.3 s the body collider has stretched to 20 units wide, and by 3.6 s no vine is
        // active.
        Run(2.3f);
        Assert.Equal(20f, body.size.x, 3);
        Run(1.3f);
        Assert.Empty(Active("Vine"));

        // A hit makes the flower release one fog. Destroying the flower deactivates that fog,
        // which is checked with activeSelf.
        foe.Damage(1, Vector3.zero, 3);
        GameObject fog = Assert.Single(Active("Fog"));
        UnityEngine.Object.Destroy(foe.gameObject);
        Run(0.02f);
        Assert.False(fog.activeSelf);
    }

    [Fact]
    public void RockRainFallsWhileTheHeroStaysAndHurts()
    {
        World();
        var rain = Make("Rain", typeof(BoxCollider2D), typeof(ParticleSystem), typeof(RockRainGenerator)).GetComponent<ParticleSystem>();
        // With the hero at the origin for 2.2 s, 40 rocks are alive and one Hurt has played.
        Hero.transform.position = Vector3.zero;
        Run(2.2f);
        Assert.Equal(40, rain.particleCount);
        Assert.Equal(1, Hits);

        // Once the hero is at (30, 30), three more seconds add no hits.
        Away();
        Run(3);
        Assert.Equal(1, Hits);
    }

    [Fact]
    public void MovingPartsGoFallAndTurn()
    {
        // After one second y equals the direction's y component, 2.
        var straight = Set(Add<JustMoveStraight>(), "direction", new Vector3(1, 2));
        // FreeFall with distance 0 ends at y = -10 after one second.
        var fall = Set(Add<FreeFall>(), "distance", 0f);
        var turn = Add<TestRotate>();
        // With speed 2 and TimeLimit 0.5, the assertion allows 87 to 94 degrees of Z rotation
        // after one second.
        turn.speed = 2;
        turn.TimeLimit = 0.5f;
        Run(1);
        Assert.Equal(2f, straight.transform.position.y, 2);
        Assert.Equal(-10f, fall.transform.position.y);
        Assert.InRange(turn.transform.eulerAngles.z, 87f, 94f);
    }

    [Fact]
    public void EnemyBulletsShapeFromDataAndHurtTheHero()
    {
        World(0);
        Hero.transform.position = new Vector3(2, 0);
        var pool = EE.GetComponent<PoolParent>();
        // The last argument picks the bullet data: 2 yields a round bullet and 0 a square one.
        GameObject round = pool.ReturnObj(new Vector3(0, 5), Quaternion.identity, 0, 2);
        GameObject square = pool.ReturnObj(Vector3.zero, Quaternion.Euler(0, 0, 270), 0, 0);
        Run(0.1f);
        // Each shape disables the other collider. The round bullet keeps a circle of radius 0.15,
        // and the square one a 0.2 by 0.2 box.
        Assert.False(round.GetComponent<BoxCollider2D>().enabled || square.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(0.15f, round.GetComponent<CircleCollider2D>().radius);
        Assert.Equal(new Vector2(0.2f, 0.2f), square.GetComponent<BoxCollider2D>().size);
        Run(0.9f);

        // Within one second the square bullet from the origin has hit the hero at (2, 0) once and
        // deactivated.
        Assert.Equal(1, Hits);
        Assert.False(square.activeSelf);
    }
}
