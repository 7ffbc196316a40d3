using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnemyTests : Host
{
    AudioSource SE;
    GameObject Hero;
    EnemyManager EE;
    readonly AudioClip Hurt = AudioClip.Create("hurt", 1, 1, 1, false);
    static readonly Color Red = new Color(1, 0, 0, 1), Yellow = new Color(1, 1, 0, 1);

    static EnemyData Data => Resources.Load<EnemyData>("EnemyData");

    static GameObject Off(string name, Transform parent, params Type[] parts)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent);
        Array.ForEach(parts, t => go.AddComponent(t));
        return go;
    }

    void World(params int[] kinds)
    {
        Save();
        StageManager.timeScale = 1;
        var audio = Off("Audio", null, typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioManager));
        SE = audio.GetComponent<AudioSource>();
        Set(Set(Set(audio.GetComponent<AudioManager>(), "SE", SE), "BGM_intro", SE), "BGM_loop", SE);
        audio.SetActive(true);
        Hero = Make("Hero", typeof(CircleCollider2D), typeof(Animator), typeof(PlayerTime));
        Hero.tag = "Player";
        Hero.layer = 9;
        Hero.transform.position = new Vector3(30, 30);
        var time = Hero.GetComponent<PlayerTime>();
        time.enabled = false;
        Set(Set(time, "CameraAnim", Hero.GetComponent<Animator>()), "clip_damaged", Hurt);
        var coins = Off("Coins", null, typeof(PoolParent), typeof(CoinPool));
        coins.tag = "CoinPool";
        var coin = Prefab("Coin");
        coin.tag = "Coin";
        Set(coins.GetComponent<PoolParent>(), "poolAmount", 5).poolObj = new[] { coin, coin, coin, coin, coin };
        coins.SetActive(true);
        var enemies = Off("Enemies", null, typeof(PoolParent), typeof(EnemyBulletPool), typeof(EnemyManager));
        enemies.tag = "EnemyEmitter";
        var bullet = Prefab("Bullet", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(BulletMove));
        bullet.tag = "Bullet";
        bullet.GetComponent<BulletMove>().isBasicBullet = true;
        Set(enemies.GetComponent<PoolParent>(), "isBulletPool", true).poolObj = new[] { bullet };
        EE = enemies.GetComponent<EnemyManager>();
        Set(Set(Set(EE, "SkillItem", Prefab("Item", typeof(CatchPlayer))), "player", time), "CP", coins.GetComponent<CoinPool>());
        Set(EE, "clips", new[] { AudioClip.Create("hit", 1, 1, 1, false), AudioClip.Create("parry", 1, 1, 1, false) });
        EE.range = new Vector2(9, 9);
        EE.EnemyAmount = 5;
        enemies.SetActive(true);
        enemies.GetComponent<EnemyBulletPool>().ResetEnemyBulletPool(kinds.Select(k => Data.EnemyList[k]).ToList());
    }

    Enemy Foe(int kind, float x, float y, params Type[] parts)
    {
        var prefab = Prefab("Foe", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy) }.Concat(parts).ToArray());
        var foe = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        foe.EE = EE;
        foe.index = foe.GetComponent<NormalEnemyAttack>().EnemyIndex = kind;
        foe.CurrentHp = 40;
        foe.canKnockBack = Data.EnemyList[kind].canKnockback;
        Data.EnemyList[kind].elementMags.CopyTo(foe.elementMags, 0);
        return foe;
    }

    Enemy Butterbur(float x, float y)
    {
        var foe = Foe(2, x, y, typeof(Butterbur));
        Set(Off("Heal", foe.transform, typeof(HealEffect)).GetComponent<HealEffect>(), "life", 1f);
        return foe;
    }

    Enemy[] SlimeFloor()
    {
        World();
        Data.EnemyList[0].obj = Prefab("Slime", typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy), typeof(Slime));
        EE.OnStageStart();
        return EE.enemies.Select(e => e.GetComponent<Enemy>()).ToArray();
    }

    static GameObject[] Active(string tag) => GameObject.FindGameObjectsWithTag(tag);

    int Hits => SE.Played.Count(c => c == Hurt);

    string LastSE => SE.Played.Last().name;

    [Fact]
    public void DamageScalesByElementKnocksBackToNineAndStartsTheReaction()
    {
        World(2);
        Enemy foe = Butterbur(8, 0);
        Run(0.02f);
        PlayerMove.Mags["Fire"] = 1.2f;
        foe.Damage(10, new Vector3(7, 0), 0);
        PlayerMove.Mags["Fire"] = 1;
        Run(1);

        Assert.Equal(40 - 18, foe.CurrentHp);
        Assert.Equal("hit", LastSE);
        Assert.True(foe.GetComponent<Animator>().GetBool("Move"));
        Assert.InRange(foe.transform.position.x, 9f, 9.1f);
    }

    [Fact]
    public void DeathRewardsOnceThroughTheManagerAndDestroysTheEnemy()
    {
        GameObject slime = SlimeFloor()[0].gameObject;
        Run(0.02f);
        slime.GetComponent<Enemy>().Damage(100, Vector3.zero, 3);
        slime.GetComponent<Enemy>().Damage(100, Vector3.zero, 3);
        Run(0.02f);

        Assert.True(slime == null);
        Assert.Equal(2, EE.EnemyAmount);
        Assert.Equal(2, Active("Coin").Length);
    }

    [Fact]
    public void BossBarsFollowEveryHitAndTheBossStaysAfterDeath()
    {
        World();
        var gauge = Make("Gauge");
        gauge.tag = "HPGauge";
        var bars = new[] { Make("Bar0", typeof(Image)), Make("Bar1", typeof(Image)) }.Select(b => b.GetComponent<Image>()).ToArray();
        Array.ForEach(bars, b => b.transform.SetParent(gauge.transform));
        gauge.AddComponent<BossHPGauge>();
        var prefab = Prefab("Boss", typeof(Enemy), typeof(BossBasic));
        prefab.GetComponent<Enemy>().isBoss = true;
        prefab.GetComponent<BossBasic>().HPs = new[] { 0, 50, 100 };
        prefab.GetComponent<BossBasic>().RemaindedBar = 2;
        var boss = UnityEngine.Object.Instantiate(prefab).GetComponent<Enemy>();
        boss.EE = EE;
        boss.CurrentHp = 100;
        Run(2);

        boss.Damage(30, Vector3.zero, 3);
        Assert.Equal(0.4f, bars[1].fillAmount, 3);
        boss.Damage(30, Vector3.zero, 3);
        Assert.Equal(0.8f, bars[0].fillAmount, 3);
        boss.Damage(100, Vector3.zero, 3);
        boss.Damage(100, Vector3.zero, 3);
        Run(0.02f);
        Assert.Equal(0f, bars[0].fillAmount);
        Assert.False(boss.GetComponent<BossBasic>().enabled);
        Assert.Equal(4, EE.EnemyAmount);
        Assert.True(boss != null);
    }

    [Fact]
    public void TimedAttackTriggersAfterTheJitteredDelayAndTheAnimationAttacks()
    {
        World(0);
        var animator = Foe(0, 0, 0, typeof(Slime)).GetComponent<Animator>();
        Run(0.95f);
        Assert.False(animator.GetBool("Attack"));
        Run(4.1f);
        Assert.True(animator.GetBool("Attack"));

        animator.ResetTrigger("Attack");
        animator.GetComponent<NormalEnemyAttack>().Attack();
        Assert.Equal("slime_shot", LastSE);
        Run(1.95f);
        Assert.False(animator.GetBool("Attack"));
        Run(2.1f);
        Assert.True(animator.GetBool("Attack"));
    }

    [Fact]
    public void SlimeShootsAtTheHeroAndWandersAwayFromTheEdges()
    {
        World(0);
        Hero.transform.position = new Vector3(0, -8);
        Enemy foe = Foe(0, 0, 0, typeof(Slime));
        var left = Add<SlimeMove>();
        var right = Add<SlimeMove>();
        left.floorRange = right.floorRange = new Vector2(9, 9);
        left.transform.position = new Vector3(-8, 0);
        right.transform.position = new Vector3(8, 0);
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Run(0.5f);

        Vector3 shot = Assert.Single(Active("Bullet")).transform.position;
        Assert.Equal(0f, shot.x, 2);
        Assert.InRange(shot.y, -2.6f, -2f);
        Assert.True(left.transform.position.x >= -8 && right.transform.position.x <= 8);
    }

    [Fact]
    public void ShellFiresARingOfTwentyButNoneWhileDamaged()
    {
        World(5);
        Enemy foe = Foe(5, 0, 0, typeof(Shell));
        var attack = foe.GetComponent<NormalEnemyAttack>();
        Run(0.02f);
        attack.Attack();
        Assert.Equal(20, Active("Bullet").Length);
        Assert.Equal("shell_shot", LastSE);

        foe.Damage(10, Vector3.zero, 3);
        Assert.True(foe.GetComponent<Animator>().GetBool("Damaged"));
        Run(6.1f);
        attack.Attack();
        Assert.Empty(Active("Bullet"));
        foe.GetComponent<Shell>().OpenShell();
        attack.Attack();
        Assert.Equal(20, Active("Bullet").Length);
    }

    [Fact]
    public void ClosedShellParriesAndPinchesATouchingHeroOnceThenOpens()
    {
        World(5);
        Enemy foe = Foe(5, 0, 0, typeof(CircleCollider2D), typeof(Shell));
        var shell = foe.GetComponent<Shell>();
        Run(0.02f);
        shell.CloseShell();
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(40, foe.CurrentHp);
        Assert.Equal("parry", LastSE);
        foreach (float x in new[] { 0f, 5, 0 })
        {
            Hero.transform.position = new Vector3(x, 0);
            Run(0.05f);
        }
        Assert.Equal(1, Hits);

        shell.OpenShell();
        Assert.False(foe.GetComponent<Animator>().GetBool("Damaged"));
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(30, foe.CurrentHp);
    }

    [Fact]
    public void UniHopsToTheHeroThenFiresFiveRingsOfSixteen()
    {
        World(6);
        EE.PM = Add<PlayerMove>();
        EE.PM.enabled = false;
        EE.PM.transform.position = new Vector3(4.5f, 0);
        Enemy foe = Foe(6, -4.5f, 0, typeof(Uni));
        var uni = foe.GetComponent<Uni>();
        Run(0.02f);
        ScriptableObject.CreateInstance<UniStartMove>().OnStateEnter(foe.GetComponent<Animator>(), default, 0);
        Assert.True(foe.GetComponent<Animator>().GetBool("Move"));
        uni.PlayingAnime = true;
        for (int hop = 1; hop <= 3; hop++)
        {
            uni.time = 1;
            Run(0.02f);
            Assert.Equal(3f * hop - 4.5f, foe.transform.position.x, 3);
            Assert.Empty(Active("Bullet"));
            uni.OnEndMoveAnime();
        }
        Run(0.9f);

        Assert.False(foe.GetComponent<Animator>().GetBool("Move"));
        Assert.Equal(80, Active("Bullet").Length);
    }

    [Fact]
    public void BatFliesItsLoopingPathFromWhereItStarts()
    {
        var bat = Add<Bat>();
        bat.transform.position = new Vector3(1, 1);
        var seen = Enumerable.Range(0, 60).Select(i =>
        {
            Run(0.05f);
            return bat.transform.position;
        }).ToList();

        Assert.All(seen, p => Assert.True(p.x >= 1 && p.x <= 3 && p.y >= 1 && p.y <= 2.2f));
        Assert.True(seen.Max(p => p.x) - seen.Min(p => p.x) > 1.5f && seen.Max(p => p.y) - seen.Min(p => p.y) > 1);
    }

    FishMove Fish(out SpriteRenderer eye, out GameObject rush)
    {
        var fish = Foe(7, 0, 0, typeof(CapsuleCollider2D), typeof(TrailRenderer), typeof(FishMove)).GetComponent<FishMove>();
        eye = Off("Eye", fish.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        eye.gameObject.SetActive(true);
        rush = Off("Rush", fish.transform);
        Set(Set(Set(fish, "Eye", eye), "eyeYellow", Yellow), "eyeRed", Red);
        Set(Set(fish, "attackObj", rush), "TR", fish.GetComponent<TrailRenderer>());
        return fish;
    }

    static int Heading(FishMove fish) => fish.transform.eulerAngles.y > 90 ? 1 : -1;

    [Fact]
    public void FishSearchSeesTheHeroInItsConeAndRushesWhereItWas()
    {
        World(7);
        FishMove fish = Fish(out SpriteRenderer eye, out GameObject rush);
        var animator = fish.GetComponent<Animator>();
        Run(0.02f);
        Vector3 aim = Hero.transform.position = fish.transform.position + new Vector3(5 * Heading(fish), -1);
        fish.StartSearchMode();
        Assert.Equal(3, Active("Bullet").Length);
        Assert.Equal(Red, eye.color);
        Assert.Equal("fish_search", LastSE);
        Run(0.02f);
        Assert.True(animator.GetBool("Rotate"));

        Hero.transform.position = new Vector3(30, 30);
        Vector3 from = fish.transform.position;
        fish.StartRush();
        Run(0.5f);
        Vector3 moved = fish.transform.position - from;
        Assert.True(rush.activeSelf);
        Assert.Equal(3, moved.magnitude, 1);
        Assert.True(Vector3.Dot(moved.normalized, (aim - from).normalized) > 0.99f);
        Run(1.1f);
        Assert.True(animator.GetBool("Stop"));
        fish.StopAttackModeOrSearchMode();
        Assert.False(rush.activeSelf);
        Assert.Equal(Yellow, eye.color);
    }

    [Fact]
    public void FishSwimsASineWaveAndComesBackFromTheOtherSide()
    {
        World(7);
        FishMove fish = Fish(out _, out _);
        Run(1.5f);
        int mag = Heading(fish);
        Assert.Equal(0.7f * 1.5f * mag, fish.transform.position.x, 2);
        Assert.Equal(0.7f * Mathf.Sin(1.5f), fish.transform.position.y, 2);

        fish.transform.position = new Vector3(9 * mag, 0);
        Run(0.1f);
        Assert.False(fish.GetComponent<CapsuleCollider2D>().enabled);
        Assert.True(fish.GetComponent<SpriteRenderer>().color.a < 1);
        Run(4);
        Assert.InRange(fish.transform.position.x * mag, -13f, -12f);
        Run(6);
        Assert.True(fish.GetComponent<CapsuleCollider2D>().enabled);
    }

    [Fact]
    public void ButterburTeleportsBesideTheMostHurtAllyAndHealsItNeverPastFull()
    {
        Enemy[] slimes = SlimeFloor();
        Enemy bur = Butterbur(0, 0);
        var attack = bur.GetComponent<NormalEnemyAttack>();
        Run(0.02f);
        slimes[0].CurrentHp = 15;
        slimes[1].CurrentHp = 8;
        Set(bur.GetComponent<Animator>(), "m_StateTagHash", -2082672713);
        bur.GetComponent<Butterbur>().Teleport();
        Vector3 at = slimes[1].transform.position;
        Assert.Equal(at - at.normalized, bur.transform.position);
        attack.Attack();
        Assert.Equal(18, slimes[1].CurrentHp);
        Assert.Contains(SE.Played, c => c.name == "butterbur_heal");
        Run(0.5f);
        Assert.Equal(at, bur.GetComponentInChildren<HealEffect>().transform.position);

        bur.GetComponent<Butterbur>().Teleport();
        attack.Attack();
        Assert.Equal(20, slimes[0].CurrentHp);
    }

    [Fact]
    public void ButterburWithNoneHurtWaitsAndTeleportsAtRandom()
    {
        SlimeFloor();
        Enemy bur = Butterbur(20, 20);
        Run(0.02f);
        Set(bur.GetComponent<Animator>(), "m_StateTagHash", -2082672713);
        bur.GetComponent<Butterbur>().Teleport();
        bur.GetComponent<NormalEnemyAttack>().Attack();

        Assert.InRange(bur.transform.position.x, -8f, 8f);
        Assert.True(bur.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Butterbur_Wait"));
        Assert.All(EE.enemies, e => Assert.Equal(20, e.GetComponent<Enemy>().CurrentHp));
    }

    [Fact]
    public void PoisonFlowerGrowsTwoVinesAndFogThatVanishWithIt()
    {
        var bullets = Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets;
        var vine = bullets[3].bulletObj = Prefab("Vine", typeof(SpriteRenderer), typeof(LaserParent), typeof(BulletMove));
        vine.tag = "Vine";
        vine.GetComponent<BulletMove>().enabled = false;
        vine.GetComponent<BulletMove>().life = 1;
        Set(vine.GetComponent<LaserParent>(), "TimingBar", Off("Bar", vine.transform, typeof(SpriteRenderer)).transform);
        var box = Off("Body", vine.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Vine), typeof(BulletMove));
        vine.transform.GetChild(0).gameObject.SetActive(true);
        box.SetActive(true);
        bullets[4].bulletObj = Prefab("Fog", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BulletMove));
        bullets[4].bulletObj.tag = "Fog";
        World(1);
        Enemy foe = Foe(1, 0, 0, typeof(PoisonFlower));
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        GameObject[] vines = Active("Vine");
        Assert.Equal(2, vines.Length);
        Assert.Equal(0.42f, vines[0].transform.position.y, 3);
        var body = vines[0].transform.GetChild(1).GetComponent<BoxCollider2D>();
        Run(1.5f);
        Assert.InRange(body.size.x, 5f, 19f);
        Run(0.8f);
        Assert.Equal(20f, body.size.x, 3);
        Run(1.3f);
        Assert.Empty(Active("Vine"));

        foe.Damage(1, Vector3.zero, 3);
        GameObject fog = Assert.Single(Active("Fog"));
        UnityEngine.Object.Destroy(foe.gameObject);
        Run(0.02f);
        Assert.False(fog.activeSelf);
    }

    [Fact]
    public void RockRainFallsWhileTheHeroStaysInsideAndTheHitFollows()
    {
        World();
        var rain = Make("Rain", typeof(BoxCollider2D), typeof(ParticleSystem), typeof(RockRainGenerator)).GetComponent<ParticleSystem>();
        rain.transform.localScale = new Vector3(4, 4, 1);
        Hero.transform.position = Vector3.zero;
        Run(1.4f);
        Assert.Equal(0, rain.particleCount);
        Run(0.8f);
        Assert.Equal(40, rain.particleCount);
        Assert.Equal(1, Hits);

        Hero.transform.position = new Vector3(30, 30);
        Run(3);
        Assert.Equal(1, Hits);
    }

    [Fact]
    public void MovingPartsGoStraightFallAndTurnForTheirTime()
    {
        var straight = Set(Add<JustMoveStraight>(), "direction", new Vector3(1, 2));
        var fall = Set(Add<FreeFall>(), "distance", 0f);
        var turn = Add<TestRotate>();
        turn.speed = 2;
        turn.TimeLimit = 0.5f;
        Run(1);
        Assert.Equal(2f, straight.transform.position.y, 2);
        Assert.Equal(-10f, fall.transform.position.y);
        Assert.InRange(turn.transform.eulerAngles.z, 87f, 94f);

        turn.enabled = true;
        Run(1);
        Assert.InRange(turn.transform.eulerAngles.z, 177f, 188f);
    }

    [Fact]
    public void EnemyBulletsTakeTheirShapeFromTheDataAndHurtTheHero()
    {
        World(0);
        Hero.transform.position = new Vector3(2, 0);
        var pool = EE.GetComponent<PoolParent>();
        GameObject round = pool.ReturnObj(new Vector3(0, 5), Quaternion.identity, 0, 2);
        GameObject square = pool.ReturnObj(Vector3.zero, Quaternion.Euler(0, 0, 270), 0, 0);
        Run(0.1f);
        Assert.True(round.GetComponent<CircleCollider2D>().enabled && !round.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0.15f, round.GetComponent<CircleCollider2D>().radius);
        Assert.False(square.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(new Vector2(0.2f, 0.2f), square.GetComponent<BoxCollider2D>().size);
        Assert.Equal(0, Hits);

        Run(0.3f);
        Assert.Equal(1, Hits);
        Assert.False(square.GetComponent<SpriteRenderer>().enabled);
        Run(0.6f);
        Assert.False(square.activeSelf);
    }
}
