/*
 * Boss behaviour is checked by building small scenes on the Host base and running them in fixed
 * time steps. Scene sets up the audio manager, a hero whose PlayerMove sits on a child body, a
 * three-bar HP gauge and a bullet pool whose slots are prefabs built from the types passed in.
 * Boss adds an inactive two-bar boss over that pool. Elfko, Sister and TRex wire each boss's
 * fields with Set and activate the boss last. The tests then advance time with Run or RunUntil and
 * check outcomes through the shared SE source, the hero body and the active pooled shots. Events
 * adds a Flowchart with an EventMethodCaller for the story, skip and kill tests.
 */
using System;
using System.IO;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class BossTests : Host
{
    /// <summary>
    /// The third AudioSource from Scene, handed to AudioManager as SE; Count reads how often a clip
    /// appears in its Played list.
    /// </summary>
    AudioSource se;
    /// <summary>
    /// The hero's PlayerMove, disabled in Scene; tests place its transform by hand wherever an
    /// attack needs a target.
    /// </summary>
    PlayerMove pm;
    /// <summary>
    /// Null until the first Strike of a test builds it, then reused; xUnit makes a new instance for
    /// each test, so every test starts without an arm.
    /// </summary>
    ChargeAttack arm;
    /// <summary>
    /// Nine DirectionSprites of five distinct Sprite instances each, so Assert.Same can tell which
    /// one a renderer ends on (the Elfko death test expects ds[8].sprites[1]).
    /// </summary>
    DirectionSprites[] ds = Enumerable.Range(0, 9).Select(i => new DirectionSprites { sprites = Enumerable.Range(0, 5).Select(j => new Sprite()).ToList() }).ToArray();
    /// <summary>
    /// Six one-sample clips named c0 to c5; EnemyManager and every boss get this same array, so
    /// Count(clips[i]) picks out a sound by its index.
    /// </summary>
    AudioClip[] clips = Enumerable.Range(0, 6).Select(i => AudioClip.Create("c" + i, 1, 1, 1, false)).ToArray();

    /// <summary>Save, audio, hero, 3-bar gauge, bullet pools (slot part or null).</summary>
    PoolParent Scene(params Type[] slots)
    {
        Save();
        // src[0] becomes BGM_intro, src[1] BGM_loop and src[2] SE; Set's result is the component
        // it was given, which lets the calls nest.
        var src = Enumerable.Range(0, 3).Select(i => Make("Src", typeof(AudioSource)).GetComponent<AudioSource>()).ToArray();
        Set(Set(Set(Add<AudioManager>("Audio"), "BGM_intro", src[0]), "BGM_loop", src[1]), "SE", src[2]);
        se = src[2];
        var player = Make("Player", typeof(PlayerTime));
        player.tag = "Player";
        Set(player.GetComponent<PlayerTime>(), "hpBar", Add<Image>());
        // The PlayerMove lives on a child of the tagged Player, so pm.transform.parent is the
        // Player; Strike hangs the arm there.
        pm = Make("Body", typeof(PlayerMove)).GetComponent<PlayerMove>();
        pm.transform.SetParent(player.transform);
        pm.enabled = false;
        // The gauge stays inactive until its three Image bars are children, so BossHPGauge wakes
        // with all of them in place; a two-bar boss leaves bar 2 at 0.
        var gauge = Off("Gauge", typeof(BossHPGauge));
        gauge.tag = "HPGauge";
        for (int i = 0; i < 3; i++)
        {
            Make("Bar", typeof(Image)).transform.SetParent(gauge.transform);
        }
        gauge.SetActive(true);
        var pools = Off("Pools", typeof(PoolParent));
        var pp = pools.GetComponent<PoolParent>();
        // One pool slot per argument. For example, Scene(null, typeof(Rock), null) gives three
        // prefabs, Slot0 to Slot2, and only Slot1 also carries Rock; a null argument adds nothing
        // beyond the common parts, and Scene() gives an empty pool.
        pp.poolAmount = slots.Length;
        pp.poolObj = slots.Select((t, i) => Prefab("Slot" + i, new[] { typeof(BulletMove), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CircleCollider2D), t }.Where(c => c != null).ToArray())).ToArray();
        Set(pools.AddComponent<EnemyManager>(), "clips", clips);
        // Activated last, after poolObj, poolAmount and EnemyManager's clips are all set.
        pools.SetActive(true);
        return pp;
    }

    /// <summary>An inactive 2-bar boss (1000 HP over {0,700,1000}) with parts and children.</summary>
    GameObject Boss(PoolParent pp, int children, params Type[] parts)
    {
        // The boss stays inactive here, so each builder can wire it before its parts wake.
        var boss = Off("Boss", new[] { typeof(Enemy), typeof(BossBasic), typeof(SpriteRenderer), typeof(Animator), typeof(ParticleSystem) }.Concat(parts).ToArray());
        boss.tag = "Boss";
        var enemy = boss.GetComponent<Enemy>();
        enemy.isBoss = true;
        // HP 1000 over HPs {0,700,1000} with two bars: bar 1 spans 700 to 1000 and bar 0 spans 0
        // to 700, as the HP test's fills show.
        enemy.CurrentHp = 1000;
        enemy.EE = pp.GetComponent<EnemyManager>();
        var bb = boss.GetComponent<BossBasic>();
        bb.HPs = new[] { 0, 700, 1000 };
        bb.RemaindedBar = 2;
        // Plain SpriteRenderer children take indices 0 to children-1, so parts added afterwards
        // get known indices: the Sister shield is child 1 and the TRex beam is child 5.
        for (int i = 0; i < children; i++)
        {
            Make("Part", typeof(SpriteRenderer)).transform.SetParent(boss.transform);
        }
        if (parts.Contains(typeof(DirectionSprite)))
        {
            Set(boss.GetComponent<DirectionSprite>(), "sprites", ds);
        }
        return boss;
    }

    ElfkoAttack Elfko(params int[] attacks)
    {
        // Three plain slots, so Shots(0) and Shots(2) count Elfko's bullets and meteors; the four
        // boss children put child 3 in reach of the death test.
        var boss = Boss(Scene(null, null, null), 4, typeof(DirectionSprite), typeof(ElfkoAttack));
        var elfko = boss.GetComponent<ElfkoAttack>();
        // The timing bar gets three empty children; the wide-arrow test uses child 1 as the
        // arrows' parent.
        var bar = Make("Timing", typeof(SpriteRenderer), typeof(BulletMove), typeof(LaserParent));
        for (int i = 0; i < 3; i++)
        {
            Make("Part").transform.SetParent(bar.transform);
        }
        Set(Set(Set(elfko, "WideTimingBar", bar.GetComponent<LaserParent>()), "AimLine", Off("Aim", typeof(AimLine)).GetComponent<AimLine>()), "lightObj", Make("Light").transform);
        Set(Set(Set(elfko, "TrunTable", Add<TestRotate>("Table")), "attacks", attacks), "RapidAmount", new[] { 4, 4 });
        Set(Set(elfko, "AsteroidAmount", new[] { 4, 4 }), "AsteroidWaitTime", new[] { 0.5f, 0.5f });
        elfko.clips = clips;
        // Activated only after every field and the attacks array are set.
        boss.SetActive(true);
        return elfko;
    }

    /// <summary>Sister: sub sprite, element shield (child 1), curse fields.</summary>
    Sister Sister(params int[] attacks)
    {
        // Slot 2 carries TestRotate, which the bubble test reads on each shot; the single boss
        // child is child 0 and becomes SubSR.
        var boss = Boss(Scene(null, null, typeof(TestRotate)), 1, typeof(DirectionSprite), typeof(Sister));
        var sister = boss.GetComponent<Sister>();
        // Two inactive fields under Grid, each holding an inactive Strike with a BoxCollider2D;
        // the curse test finds them with GetComponentsInChildren(true).
        var grid = Make("Grid", typeof(Grid));
        for (int i = 0; i < 2; i++)
        {
            var field = Off("Field", typeof(SpriteRenderer));
            field.transform.SetParent(grid.transform);
            Off("Strike", typeof(ParticleSystem), typeof(BoxCollider2D)).transform.SetParent(field.transform);
        }
        // The shield also goes under the boss, after the part, so it is child 1. Its SRs array
        // holds the same renderer twice.
        var shield = Off("Shield", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ElementShield));
        shield.transform.SetParent(boss.transform);
        var sr = shield.GetComponent<SpriteRenderer>();
        Set(Set(shield.GetComponent<ElementShield>(), "SRs", new[] { sr, sr }), "particle", Off("Spark"));
        Set(Set(Set(sister, "SubSR", boss.transform.GetChild(0).GetComponent<SpriteRenderer>()), "sprites", new[] { new Sprite(), new Sprite(), new Sprite() }), "subModule", boss.GetComponent<ParticleSystem>());
        Set(Set(Set(Set(sister, "TrunTable", Make("Table").transform), "ElementShield", shield), "attacks", attacks), "bubbleAmount", new[] { 4, 4 });
        sister.clips = clips;
        sister.ColorTime = 1;
        boss.SetActive(true);
        return sister;
    }

    /// <summary>TRex: rocks in slot 1 (its IndexInFloor), beam (child 5).</summary>
    TRex TRex(params int[] attacks)
    {
        // Rocks go in slot 1, the index the boss later gets as IndexInFloor.
        var pp = Scene(null, typeof(Rock), null);
        var rock = pp.poolObj[1];
        var bc = rock.GetComponent<BoxCollider2D>();
        // The prefab's collider starts disabled, so a pooled rock only counts as having its
        // collider on once the game code turns it on.
        bc.enabled = false;
        Set(Set(Set(rock.GetComponent<Rock>(), "BC2", bc), "SR", rock.GetComponent<SpriteRenderer>()), "trans", rock.transform);
        Make("Flag").tag = "Flag";
        Make("Camera", typeof(Camera), typeof(Animator)).tag = "MainCamera";
        // Five children take indices 0 to 4, so the beam added next is child 5; the howl test
        // reads child 3.
        var boss = Boss(pp, 5, typeof(TRex));
        boss.GetComponent<Enemy>().IndexInFloor = 1;
        var beam = Off("Beam", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(LaserEffect)).transform;
        beam.SetParent(boss.transform);
        // Set after SetParent, so the beam sits 10 below the boss in its local space and is
        // stretched 5 times on y.
        beam.localPosition = new Vector3(0, -10);
        beam.localScale = new Vector3(1, 5, 1);
        var rocks = Prefab("Rock", typeof(SpriteRenderer), typeof(CapsuleCollider2D), typeof(ParticleSystem), typeof(Animator), typeof(TRex_LaserRock));
        rocks.tag = "Flag";
        var trex = boss.GetComponent<TRex>();
        // Head and eye sprites share one two-element array.
        var two = new[] { new Sprite(), new Sprite() };
        Set(Set(Set(trex, "LaserPointsRock", rocks), "Hands", new[] { Make("Hand0").transform, Make("Hand1").transform }), "Dust", Off("Dust"));
        Set(Set(Set(trex, "HandPosi", new Vector3(2, 2.5f)), "clawTime", new[] { 2, 2 }), "mat", new Material((Shader)null));
        Set(Set(Set(trex, "HeadSprites", two), "EyeSprites", two), "attacks", attacks);
        trex.clips = clips;
        boss.SetActive(true);
        return trex;
    }

    /// <summary>Swings the hero's sword onto the target at a charge level.</summary>
    void Strike(int level, Vector3 target)
    {
        // The arm is built inactive with its Sword child and activated only once both are wired.
        if (arm == null)
        {
            var obj = Off("Arm", typeof(ChargeAttack));
            arm = Set(Set(obj.GetComponent<ChargeAttack>(), "mat", new Material((Shader)null)), "chargeColors", new Color[5]);
            obj.transform.SetParent(pm.transform.parent);
            Make("Sword", typeof(Sword), typeof(BoxCollider2D)).transform.SetParent(obj.transform);
            obj.SetActive(true);
        }
        var sword = arm.transform.GetChild(0);
        // The sword is parked far off at (50,50,50) for one step, so every strike starts from a
        // sword away from the target.
        sword.position = Vector3.one * 50;
        Run(0.1f);
        // The charge level is set after the parked step and before the sword reaches the target.
        arm.lastChargeLevel = level;
        sword.position = target;
        Run(0.1f);
    }

    /// <summary>
    /// Tests use this as the boss's death: afterwards the HP test expects every bar empty and
    /// BossBasic disabled.
    /// </summary>
    static void Kill(Component boss) => boss.GetComponent<BossBasic>().OnDamaged(0);

    /// <summary>
    /// Only active clones of one slot count; the prefab itself is named "Slot1" without "(Clone)"
    /// and never matches.
    /// </summary>
    static BulletMove[] Shots(int slot) => UnityEngine.Object.FindObjectsOfType<BulletMove>().Where(b => b.gameObject.activeSelf && b.name == "Slot" + slot + "(Clone)").ToArray();

    static TRex_LaserRock[] Rocks() => UnityEngine.Object.FindObjectsOfType<TRex_LaserRock>();

    int Count(AudioClip clip) => se.Played.Count(c => c == clip);

    /// <summary>An inactive object (its parts wake on activation).</summary>
    static GameObject Off(string name, params Type[] parts)
    {
        var obj = new GameObject(name);
        obj.SetActive(false);
        foreach (var t in parts)
        {
            obj.AddComponent(t);
        }
        return obj;
    }

    /// <summary>Runs the loop until done, for at most the given seconds.</summary>
    static void RunUntil(Func<bool> done, float seconds)
    {
        // The condition is checked before each 0.1 s step. A time-out ends the loop without
        // failing, so the next assertion reports it; RunUntil(done, 12) runs about 120 steps at
        // most.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Run(0.1f);
        }
    }

    [Fact]
    public void HpBarsFillInTurnThenDamageFillsTheCurrentBarAndDeathEmptiesAll()
    {
        var boss = Boss(Scene(), 0);
        boss.SetActive(true);
        var bars = GameObject.FindGameObjectWithTag("HPGauge").GetComponentsInChildren<Image>();
        Run(1.1f);
        // After 1.1 s bar 0 is full and bar 1 is still filling; by 2 s both are full and the
        // third, unused bar is empty.
        Assert.True(bars[0].fillAmount == 1 && bars[1].fillAmount < 1);
        Run(0.9f);
        Assert.Equal(new[] { 1f, 1f, 0f }, bars.Select(b => b.fillAmount));

        var enemy = boss.GetComponent<Enemy>();
        enemy.Damage(100, Vector3.zero, 3);
        // 100 damage leaves HP 900 in the 700 to 1000 bar: (900 − 700) / 300 ≈ 0.667.
        Assert.Equal(0.667f, bars[1].fillAmount, 3);
        enemy.Damage(300, Vector3.zero, 3);
        Assert.Equal(1, boss.GetComponent<BossBasic>().RemaindedBar);
        // 300 more damage leaves 600, below 700, so one bar remains: bar 0 shows 600 / 700 ≈ 0.857
        // and bar 1 is empty.
        Assert.Equal(new[] { 0.857f, 0f }, bars.Take(2).Select(b => (float)Math.Round(b.fillAmount, 3)));
        Kill(enemy);
        Assert.All(bars, b => Assert.Equal(0f, b.fillAmount));
        Assert.False(boss.GetComponent<BossBasic>().enabled);
        Assert.Equal(2, se.Played.Count);
    }

    [Fact]
    public void ElfkoRingsBulletsOnTheTurntableFiresThemOneByOneAndDyingLeavesTheFinalSprite()
    {
        var elfko = Elfko(9, 0, 0);
        var table = GameObject.Find("Table").transform;
        // Four ringed bullets sit under the turntable, one per RapidAmount; the boss stays at the
        // origin.
        RunUntil(() => table.childCount == 4, 12);
        Assert.Equal(Vector3.zero, elfko.transform.position);
        RunUntil(() => Shots(0).All(b => b.speed == 30), 6);
        Run(0.5f);
        // Once all four reach speed 30, half a second later none is still parented to the table.
        Assert.All(Shots(0), b => Assert.Null(b.transform.parent));
        Assert.Equal(4, Count(clips[0]));
        Assert.Null(GameObject.Find("Aim"));

        Kill(elfko);
        Run(5);
        Assert.Same(ds[8].sprites[1], elfko.GetComponent<SpriteRenderer>().sprite);
        Assert.False(elfko.enabled);
        Assert.False(elfko.transform.GetChild(3).gameObject.activeSelf);
        // After death the four fired bullets stay active.
        Assert.Equal(4, Shots(0).Length);
    }

    [Fact]
    public void ElfkoWideArrowsUnderTheBarThenAsteroidDimsTheLightAndDropsMeteors()
    {
        Elfko(0, 9, 9);
        // The pool is switched to bullet mode after activation through its field.
        Set(GameObject.Find("Pools").GetComponent<PoolParent>(), "isBulletPool", true);
        var arrows = GameObject.Find("Timing").transform.GetChild(1);
        var light = GameObject.Find("Light").transform;
        // Each strike of a Wide shows only its own volley's arrows: 1, then 2, then 2.
        void Wide(int strikes)
        {
            for (int i = 0; i < 3; i++)
            {
                // Waits for the wide sound's count to reach strikes + i + 1. The second call
                // passes 3, the three volleys already heard.
                RunUntil(() => Count(clips[1]) == strikes + i + 1, 25);
                // Active arrow heights, rounded: volley 0 gives {0}, volley 1 gives {−0.25, 0.25}
                // and volley 2 gives {−0.5, 0.5}.
                Assert.Equal(i == 0 ? new[] { 0f } : new[] { -0.25f * i, 0.25f * i }, arrows.Cast<Transform>().Where(a => a.gameObject.activeSelf).Select(a => (float)Math.Round(a.localPosition.y, 2)).OrderBy(y => y));
            }
        }
        Wide(0);
        // Counted after the first Wide. The last assertion checks that the second Wide reuses
        // these arrows rather than adding more.
        int pooled = arrows.childCount;
        RunUntil(() => Count(clips[0]) == 1, 15);
        // At the first clips[0] the light is widened to x 6; once four meteors exist it is 0 on x.
        Assert.Equal(6f, light.localScale.x, 3);
        RunUntil(() => Shots(2).Length == 4, 5);
        Assert.Equal(0f, light.localScale.x);
        Assert.All(Shots(2), m => Assert.InRange(m.transform.position.x, -9, 8));
        Run(3);
        Assert.Equal(4, Count(clips[4]));
        Wide(3);
        Assert.Equal(pooled, arrows.childCount);
    }

    [Fact]
    public void SisterChargesThenThrowsThreeBubbleRingsTheMiddleOneTurningBack()
    {
        var sister = Sister(0, 9, 0, 0, 0);
        RunUntil(() => se.clip == clips[0], 14);
        Assert.Empty(Shots(2));
        RunUntil(() => Shots(2).Length == 12, 5);
        // Twelve bubbles are three rings of four (bubbleAmount 4); exactly one ring of four turns
        // at speed −0.4.
        Assert.Equal(4, Shots(2).Count(b => b.GetComponent<TestRotate>().speed == -0.4f));
        Assert.Equal(3, Count(clips[3]));
    }

    [Fact]
    public void SisterMovesImmuneThenLaysThreeBeamsOnTheTurntableAndFadesWhenKilled()
    {
        var sister = Sister(9, 0, 0, 0, 0);
        var mags = sister.GetComponent<Enemy>();
        var table = GameObject.Find("Table").transform;
        Run(3);
        // During the first 3 s every element multiplier is 0; once three beams are on the table
        // they are all back to 1.
        Assert.Equal(new float[4], mags.elementMags);
        RunUntil(() => table.childCount == 3, 12);
        Assert.Equal(new float[] { 1, 1, 1, 1 }, mags.elementMags);
        // Each beam on the turntable lies within 1.9 to 2.1 of the Sister.
        Assert.All(table.Cast<Transform>(), b => Assert.InRange((b.position - sister.transform.position).magnitude, 1.9f, 2.1f));
        Kill(sister);
        Run(2);
        Assert.True(sister.GetComponent<SpriteRenderer>().color.a < 0.05f);
    }

    [Fact]
    public void SisterCurseStrikesTwoFieldsInTurnThenBothWider()
    {
        var sister = Sister(0, 0, 9, 0, 0);
        var strikes = GameObject.Find("Grid").GetComponentsInChildren<BoxCollider2D>(true);
        Func<int, bool> on = i => strikes[i].gameObject.activeSelf;
        RunUntil(() => on(0), 20);
        // Precision 0 rounds both values to whole numbers, so any y from 8.5 to 9.5 passes.
        Assert.Equal(9, sister.transform.position.y, 0);
        Assert.False(on(1));
        RunUntil(() => on(1), 6);
        Assert.False(on(0));
        RunUntil(() => on(0), 6);
        Assert.True(on(1));
        // While both strikes are on, each collider is 10 wide; once strike 0 goes off both are
        // back to 5.
        Assert.All(strikes, b => Assert.Equal(10f, b.size.x));
        RunUntil(() => !on(0), 4);
        Assert.All(strikes, b => Assert.Equal(5f, b.size.x));
    }

    [Fact]
    public void SisterSpearsLaunchInPairsAtTheHero()
    {
        var sister = Sister(0, 0, 0, 9, 0);
        pm.transform.position = new Vector3(3, -4);
        RunUntil(() => Shots(0).Length == 6, 16);
        // All six spears are held 1.5 from the Sister before launch.
        Assert.All(Shots(0), b => Assert.Equal(1.5f, (b.transform.position - sister.transform.position).magnitude, 3));
        RunUntil(() => se.Played.Contains(clips[4]), 3);
        var pair = Shots(0).Where(b => b.speed == 15).ToArray();
        Assert.Equal(2, pair.Length);
        // Exactly two spears have speed 15, and each one's up points at the hero at (3, −4), so
        // the dot product with the unit direction is 1.
        Assert.All(pair, b => Assert.Equal(1f, Vector3.Dot(b.transform.up, (pm.transform.position - b.transform.position).normalized), 3));
    }

    [Fact]
    public void SisterShieldTakesOnlyOriginDamageUntilChargedHitsBreakIt()
    {
        var sister = Sister(0, 0, 0, 0, 9);
        var enemy = sister.GetComponent<Enemy>();
        var shield = sister.transform.GetChild(1).gameObject;
        RunUntil(() => shield.activeSelf, 14);
        enemy.Damage(100, default, 0, 0);
        enemy.Damage(100, default, 3, 0);
        // Of two 100-point hits, differing only in the third argument, just one lands: 1000
        // becomes 900.
        Assert.Equal(900, enemy.CurrentHp);
        Strike(2, shield.transform.position);
        // A level-2 strike on the shield leaves multipliers {0,0,0,1}; a following level-0 strike
        // changes them to {0.5,1.5,0.8,1}.
        Assert.Equal(new float[] { 0, 0, 0, 1 }, enemy.elementMags);
        Strike(0, shield.transform.position);
        Assert.Equal(new[] { 0.5f, 1.5f, 0.8f, 1f }, enemy.elementMags);
    }

    [Fact]
    public void TRexFiresThreeVolleysOfFiveSixAndSevenShots()
    {
        TRex(9, 0, 9, 0, 0);
        // Select is lazy, so each RunUntil runs only when ToArray enumerates, in order v = 1, 2,
        // 3.
        var volleys = Enumerable.Range(1, 3).Select(v =>
        {
            RunUntil(() => Count(clips[2]) == v, 12);
            return Shots(0).Length;
        });
        // The counts add up because earlier shots stay active: 5, then 5 + 6 = 11, then 11 + 7 =
        // 18.
        Assert.Equal(new[] { 5, 11, 18 }, volleys.ToArray());
    }

    [Fact]
    public void TRexRockColumnsSlideOutAndBackThenClawDashesAtTheHero()
    {
        var trex = TRex(9, 9, 0, 0, 0);
        var pp = GameObject.Find("Pools").GetComponent<PoolParent>();
        Set(pp, "isBulletPool", true);
        pp.poolObj[1].transform.position = new Vector3(-6, 0);
        // Pre-fills slot 1 with 10 rocks from a prefab placed at (−6, 0), so later rocks are both
        // reused and new.
        pp.InitialInstantiate(1, 10);
        pm.transform.position = new Vector3(2, 0);
        RunUntil(() => Shots(1).Length > 0, 10);
        float at = trex.transform.position.x;
        int slid = 0;
        // 36 rocks from a slot of 10: reused and new ones alike slide 0.4 × size off their column.
        for (int f = 0; f < 600 && Shots(1).Length > 0; f++)
        {
            Run(0.01f);
            foreach (Rock rock in Shots(1).Select(b => b.GetComponent<Rock>()))
            {
                // A rock belongs to the column 2 to the left or right of the boss, depending on
                // its side.
                float x = rock.transform.position.x, column = at + (x < at ? -2 : 2);
                bool kept = rock.GetComponent<BoxCollider2D>().enabled;
                slid += kept ? 1 : 0;
                // The slide is measured in units of 0.4 × mag. For example, with mag 1 and the
                // boss at 0, a right-side rock with its collider on must sit between x 2.36 and
                // 2.4004, and one with its collider off anywhere from 2 to 2.4004.
                Assert.InRange((x - column) / (0.4f * rock.mag), kept ? 0.9f : -0.001f, 1.001f);
            }
        }
        // At least one check was made with a collider on, so the fully slid range was actually
        // tested.
        Assert.NotEqual(0, slid);

        RunUntil(() => trex.GetComponent<Animator>().GetBool("Claw"), 10);
        Assert.Empty(Shots(1));
        pm.transform.position = new Vector3(-3, 0);
        Run(3.3f);
        // After 3.3 s the claw dash has brought the boss to x ≈ −3, where the hero was moved.
        Assert.Equal(-3, trex.transform.position.x, 0);
    }

    [Fact]
    public void TRexHowlPausesRockLaserThenTheSweepBreaksRocksInItsPath()
    {
        var trex = TRex(9, 0, 0, 9, 0);
        var howl = trex.transform.GetChild(3).gameObject;
        var beam = trex.transform.GetChild(5).gameObject;
        RunUntil(() => Count(clips[0]) == 2, 9);
        Run(1.2f);
        Assert.True(howl.activeSelf);
        Assert.Empty(Rocks());
        RunUntil(() => Rocks().Length > 0, 1);
        Assert.False(howl.activeSelf);
        RunUntil(() => beam.activeSelf, 10);
        var rocks = Rocks();
        Assert.Equal(16, rocks.Length);
        // When the beam appears there are 16 rocks and the boss stands at x 8.5 to 9.
        Assert.InRange(trex.transform.position.x, 8.5f, 9);
        RunUntil(() => !beam.activeSelf, 13);
        // Rocks within 0.3 of x −6.3 are skipped. Those left of −6.6 must keep their collider, and
        // those right of −6 must have lost it.
        Assert.All(rocks.Where(r => Math.Abs(r.transform.position.x + 6.3f) > 0.3f), r => Assert.Equal(r.transform.position.x < -6, r.GetComponent<CapsuleCollider2D>().enabled));
    }

    [Fact]
    public void TRexLaserRocksBreakByChargedHitsOrTheBeam()
    {
        var trex = TRex(9, 0, 0, 0, 9);
        RunUntil(() => Rocks().Length == 24, 12);
        // Twelve of the 24 rocks are held under Hand0.
        Assert.Equal(12, GameObject.Find("Hand0").transform.childCount);
        var rock = Rocks()[0].GetComponent<SpriteRenderer>();
        Strike(0, rock.transform.position);
        // A level-0 strike leaves the rock's renderer on; a level-2 strike turns it off, and once
        // the beam is on the struck rock is gone, leaving 23.
        Assert.True(rock.enabled);
        Strike(2, rock.transform.position);
        Assert.False(rock.enabled);
        RunUntil(() => trex.transform.GetChild(5).gameObject.activeSelf, 10);
        Assert.Equal(23, Rocks().Length);
        RunUntil(() => Rocks().Length == 0, 6);
        Assert.Empty(Rocks());
    }

    (EventMethodCaller, Flowchart) Events()
    {
        Scene();
        var ev = Make("Event");
        ev.tag = "Event";
        var fc = Make("Flow", typeof(Flowchart), typeof(EventMethodCaller));
        // The Flowchart and EventMethodCaller sit on a child of the tagged "Event" object.
        fc.transform.SetParent(ev.transform);
        return (fc.GetComponent<EventMethodCaller>(), fc.GetComponent<Flowchart>());
    }

    [Fact]
    public void BossEventsActivateTheBossAndTheKillRunsItsBlockWhichEndsTheGame()
    {
        var (ev, fc) = Events();
        // StageNumber is static, so every test that depends on it sets it itself.
        StageSetter.StageNumber = 1;
        var boss = Boss(GameObject.Find("Pools").GetComponent<PoolParent>(), 0);
        boss.SetActive(true);
        boss.GetComponent<BossBasic>().enabled = false;
        pm.canMove = false;
        ev.OnEndEncountingBossEvent();
        Assert.True(boss.GetComponent<BossBasic>().enabled);
        Assert.True(pm.canMove);
        ev.AppearAnimation();
        Assert.True(boss.GetComponent<Animator>().GetBool("Appear"));

        var sm = Set(Add<StageManager>(), "PPs", Enumerable.Range(0, 3).Select(i => Add<PoolParent>()).ToArray());
        Set(Set(Set(sm, "PM", pm), "material", new Material((Shader)null)), "FloorText", Add<Text>());
        Set(Set(Set(pm, "animator", pm.gameObject.AddComponent<Animator>()), "BC2", pm.gameObject.AddComponent<BoxCollider2D>()), "rb2", pm.gameObject.AddComponent<Rigidbody2D>());
        // The block's event calls OnKilledBoss, so killing the last enemy runs the handler through
        // the flowchart.
        fc.Blocks["KilledForest1Boss"] = new UnityEvent();
        fc.Blocks["KilledForest1Boss"].AddListener(ev.OnKilledBoss);
        Run(0.1f);
        sm.OnKilledAllEnemy(true);
        // Right after the kill time runs at 0.2; 3 s later it is back to 1, with the stage's own
        // timeScale and the audio fade speed at 0 and the hero unable to move.
        Assert.Equal(0.2f, Time.timeScale);
        Run(3);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, StageManager.timeScale);
        Assert.Equal(0f, AudioManager.Instance.Fadespeed);
        Assert.False(pm.canMove);
    }

    [Fact]
    public void StoryProgressGoesToTheFlowchartAndSavesForwardOnly()
    {
        var (ev, fc) = Events();
        SaveData.gameData.ResetCount = 2;
        ev.SetStoryProgressByFlow(3);
        EventMethodCaller.SetStoryProgress(2);
        ev.AssignStoryProgress();
        // The flowchart reads the later 2 as well as the 3, yet the file saved under SaveFolder
        // still holds 3.
        Assert.Equal((3, 2), (fc.GetIntegerVariable("StoryProgress"), fc.GetIntegerVariable("ResetCount")));
        Assert.Equal(3, JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(SaveFolder, "Savedata.json"))).StoryProgress);
    }

    [Fact]
    public void SkippingIsOfferedOnClearedStagesAndOnReachedFloorsOnlyForStartEvents()
    {
        var (ev, fc) = Events();
        StageSetter.StageNumber = 1;
        SaveData.gameData.StageProgress = new Vector2Int(1, 0);
        // With progress on stage 1 and stage 1 current, skipping is offered only when the argument
        // is true; with progress on stage 2, it is offered even when the argument is false.
        ev.CheckSkipping(true);
        Assert.True(fc.GetBooleanVariable("Skip"));
        ev.CheckSkipping(false);
        Assert.False(fc.GetBooleanVariable("Skip"));
        SaveData.gameData.StageProgress = new Vector2Int(2, 0);
        ev.CheckSkipping(false);
        Assert.True(fc.GetBooleanVariable("Skip"));
    }
}
