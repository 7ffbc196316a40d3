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

    static EnemyData Data => Resources.Load<EnemyData>("EnemyData");

    static GameObject Off(string name, params Type[] parts)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (Type part in parts)
        {
            go.AddComponent(part);
        }
        return go;
    }

    /// <summary>Audio, a hero far away, the coin pool and the enemy manager with its bullet pool.</summary>
    void World(params int[] kinds)
    {
        Save();
        StageManager.timeScale = 1;
        var audio = Off("Audio", typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioManager));
        SE = audio.GetComponent<AudioSource>();
        foreach (string field in new[] { "SE", "BGM_intro", "BGM_loop" })
        {
            Set(audio.GetComponent<AudioManager>(), field, SE);
        }
        audio.SetActive(true);
        Hero = Make("Hero", typeof(CircleCollider2D), typeof(Animator), typeof(PlayerTime));
        Hero.tag = "Player";
        Hero.layer = 9;
        Hero.transform.position = new Vector3(30, 30);
        var time = Hero.GetComponent<PlayerTime>();
        time.enabled = false;
        Set(Set(time, "CameraAnim", Hero.GetComponent<Animator>()), "clip_damaged", Hurt);
        var coins = Off("Coins", typeof(PoolParent), typeof(CoinPool));
        coins.tag = "CoinPool";
        var coin = Prefab("Coin");
        coin.tag = "Coin";
        Set(coins.GetComponent<PoolParent>(), "poolAmount", 5).poolObj = new[] { coin, coin, coin, coin, coin };
        coins.SetActive(true);
        var enemies = Off("Enemies", typeof(PoolParent), typeof(EnemyBulletPool), typeof(EnemyManager));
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

    Enemy Foe(int kind, float x, float y, int hp, params Type[] parts)
    {
        var prefab = Prefab("Foe", new[] { typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy) }.Concat(parts).ToArray());
        var foe = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        foe.gameObject.layer = 8;
        foe.EE = EE;
        foe.index = kind;
        foe.CurrentHp = hp;
        foe.canKnockBack = Data.EnemyList[kind].canKnockback;
        Data.EnemyList[kind].elementMags.CopyTo(foe.elementMags, 0);
        foe.GetComponent<NormalEnemyAttack>().EnemyIndex = kind;
        return foe;
    }

    Enemy Butterbur(float x, float y)
    {
        var foe = Foe(2, x, y, 24, typeof(Butterbur));
        var heal = Off("Heal", typeof(HealEffect));
        heal.transform.SetParent(foe.transform);
        Set(heal.GetComponent<HealEffect>(), "life", 1f);
        return foe;
    }

    static GameObject[] Active(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    int Hits(AudioClip clip)
    {
        return SE.Played.Count(c => c == clip);
    }

    [Fact]
    public void DamageScalesByElementKnocksBackAndStartsTheReaction()
    {
        World(2);
        Enemy foe = Butterbur(0, 0);
        Run(0.02f);
        PlayerMove.Mags["Fire"] = 1.2f;
        foe.Damage(10, new Vector3(-1, 0), 0);
        PlayerMove.Mags["Fire"] = 1;
        Run(0.5f);

        Assert.Equal(24 - 18, foe.CurrentHp);
        Assert.Equal("hit", SE.Played.Last().name);
        Assert.True(foe.GetComponent<Animator>().GetBool("Move"));
        Assert.InRange(foe.transform.position.x, 1.5f, 2.5f);
    }

    [Fact]
    public void DamageTruncatedToZeroIsParriedAndKnockbackStopsPastNine()
    {
        World(8);
        Enemy foe = Foe(8, 8.8f, 0, 20, typeof(Slime));
        Run(0.02f);
        foe.Damage(0.9f, Vector3.zero, 3);
        Run(1);

        Assert.Equal(20, foe.CurrentHp);
        Assert.Equal("parry", SE.Played.Last().name);
        Assert.InRange(foe.transform.position.x, 9f, 9.1f);
    }

    [Fact]
    public void DeathRewardsOnceThroughTheManagerAndDestroysTheEnemy()
    {
        World();
        Data.EnemyList[0].obj = Prefab("Slime", typeof(Animator), typeof(NormalEnemyAttack), typeof(Enemy), typeof(Slime));
        EE.OnStageStart();
        Run(0.02f);
        GameObject slime = EE.enemies[0];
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
        bars[0].transform.SetParent(gauge.transform);
        bars[1].transform.SetParent(gauge.transform);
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
        Enemy foe = Foe(0, 0, 0, 20, typeof(Slime));
        var animator = foe.GetComponent<Animator>();
        Run(0.95f);
        Assert.False(animator.GetBool("Attack"));
        Run(4.1f);
        Assert.True(animator.GetBool("Attack"));

        animator.ResetTrigger("Attack");
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Assert.Equal("slime_shot", SE.Played.Last().name);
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
        Enemy foe = Foe(0, 0, 0, 20, typeof(Slime));
        var left = Add<SlimeMove>();
        var right = Add<SlimeMove>();
        left.floorRange = right.floorRange = new Vector2(9, 9);
        left.transform.position = new Vector3(-8, 0);
        right.transform.position = new Vector3(8, 0);
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Run(0.5f);

        Vector3 shot = Assert.Single(Active("Bullet")).transform.position;
        Assert.InRange(shot.x, -0.01f, 0.01f);
        Assert.InRange(shot.y, -2.6f, -2f);
        Assert.True(left.transform.position.x >= -8 && right.transform.position.x <= 8);
    }

    [Fact]
    public void ShellFiresARingOfTwentyButNoneWhileDamaged()
    {
        World(5);
        Enemy foe = Foe(5, 0, 0, 40, typeof(Shell));
        var shell = foe.GetComponent<Shell>();
        Run(0.02f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Assert.Equal(20, Active("Bullet").Length);
        Assert.Equal("shell_shot", SE.Played.Last().name);

        foe.Damage(10, Vector3.zero, 3);
        Assert.True(foe.GetComponent<Animator>().GetBool("Damaged"));
        Run(6.1f);
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Assert.Empty(Active("Bullet"));
        shell.OpenShell();
        foe.GetComponent<NormalEnemyAttack>().Attack();
        Assert.Equal(20, Active("Bullet").Length);
    }

    [Fact]
    public void ClosedShellParriesAndPinchesATouchingHeroOnceThenOpens()
    {
        World(5);
        Enemy foe = Foe(5, 0, 0, 40, typeof(Shell));
        var shell = foe.GetComponent<Shell>();
        Run(0.02f);
        shell.CloseShell();
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(40, foe.CurrentHp);
        Hero.transform.position = Vector3.zero;
        Run(0.05f);
        Hero.transform.position = new Vector3(5, 0);
        Run(0.05f);
        Hero.transform.position = Vector3.zero;
        Run(0.05f);
        Assert.Equal(1, Hits(Hurt));

        shell.OpenShell();
        Assert.False(foe.GetComponent<Animator>().GetBool("Damaged"));
        foe.Damage(10, Vector3.zero, 3);
        Assert.Equal(30, foe.CurrentHp);
    }

    [Fact]
    public void UniHopsToTheHeroThenFiresFiveRingsOfSixteen()
    {
        World(6);
        var hero = Add<PlayerMove>();
        hero.enabled = false;
        hero.transform.position = new Vector3(4.5f, 0);
        EE.PM = hero;
        Enemy foe = Foe(6, -4.5f, 0, 30, typeof(Uni));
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
        Assert.True(seen.Max(p => p.x) - seen.Min(p => p.x) > 1.5f);
        Assert.True(seen.Max(p => p.y) - seen.Min(p => p.y) > 1);
    }
}
