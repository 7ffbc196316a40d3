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
    AudioSource se;
    PlayerMove pm;
    AudioClip[] clips = Enumerable.Range(0, 6).Select(i => AudioClip.Create("c" + i, 1, 1, 1, false)).ToArray();

    /// <summary>Save, audio, the hero, the 3-bar HP gauge, and an enemy manager whose pool slots hold the prefabs (extra part or null).</summary>
    PoolParent Scene(params Type[] slots)
    {
        Save();
        var audio = Add<AudioManager>("Audio");
        var src = Enumerable.Range(0, 3).Select(i => Make("Src", typeof(AudioSource), typeof(AudioLowPassFilter)).GetComponent<AudioSource>()).ToArray();
        Set(Set(Set(audio, "BGM_intro", src[0]), "BGM_loop", src[1]), "SE", src[2]);
        se = src[2];
        var player = Make("Player", typeof(PlayerTime));
        player.tag = "Player";
        Set(player.GetComponent<PlayerTime>(), "hpBar", Add<Image>());
        pm = Make("Body", typeof(PlayerMove)).GetComponent<PlayerMove>();
        pm.transform.SetParent(player.transform);
        pm.enabled = false;
        var gauge = new GameObject("Gauge");
        gauge.SetActive(false);
        gauge.tag = "HPGauge";
        gauge.AddComponent<BossHPGauge>();
        for (int i = 0; i < 3; i++)
        {
            Make("Bar", typeof(Image)).transform.SetParent(gauge.transform);
        }
        gauge.SetActive(true);
        var pools = new GameObject("Pools");
        pools.SetActive(false);
        var pp = pools.AddComponent<PoolParent>();
        pp.poolAmount = slots.Length;
        pp.poolObj = slots.Select((t, i) => Prefab("Slot" + i, new[] { typeof(BulletMove), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CircleCollider2D), t }.Where(c => c != null).ToArray())).ToArray();
        Set(pools.AddComponent<EnemyManager>(), "clips", clips);
        pools.SetActive(true);
        return pp;
    }

    /// <summary>An inactive 2-bar boss (1000 HP over {0,700,1000}) with the given parts and children.</summary>
    GameObject Boss(PoolParent pp, int children, params Type[] parts)
    {
        var boss = new GameObject("Boss");
        boss.SetActive(false);
        boss.tag = "Boss";
        var enemy = boss.AddComponent<Enemy>();
        enemy.isBoss = true;
        enemy.CurrentHp = 1000;
        enemy.EE = pp.GetComponent<EnemyManager>();
        var bb = boss.AddComponent<BossBasic>();
        bb.HPs = new[] { 0, 700, 1000 };
        bb.RemaindedBar = 2;
        foreach (var t in new[] { typeof(SpriteRenderer), typeof(Animator), typeof(ParticleSystem) }.Concat(parts))
        {
            boss.AddComponent(t);
        }
        for (int i = 0; i < children; i++)
        {
            Make("Part", typeof(SpriteRenderer)).transform.SetParent(boss.transform);
        }
        if (parts.Contains(typeof(DirectionSprite)))
        {
            Set(boss.GetComponent<DirectionSprite>(), "sprites", Enumerable.Range(0, 9).Select(i => new DirectionSprites { sprites = Enumerable.Range(0, 5).Select(j => new Sprite()).ToList() }).ToArray());
        }
        return boss;
    }

    static BulletMove[] Shots(int slot) => UnityEngine.Object.FindObjectsOfType<BulletMove>().Where(b => b.gameObject.activeSelf && b.name == "Slot" + slot + "(Clone)").ToArray();

    static GameObject Off(string name, params Type[] parts)
    {
        var obj = Make(name, parts);
        obj.SetActive(false);
        return obj;
    }

    /// <summary>Runs the loop in small steps until the condition holds (at most the given seconds).</summary>
    static void RunUntil(Func<bool> done, float seconds)
    {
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
        Run(2);
        var bars = GameObject.FindGameObjectWithTag("HPGauge").GetComponentsInChildren<Image>();
        Assert.Equal(new[] { 1f, 1f, 0f }, bars.Select(b => b.fillAmount));

        var enemy = boss.GetComponent<Enemy>();
        enemy.Damage(100, Vector3.zero, 3);
        Assert.Equal(0.667f, bars[1].fillAmount, 3);
        enemy.Damage(300, Vector3.zero, 3);
        Assert.Equal(1, boss.GetComponent<BossBasic>().RemaindedBar);
        Assert.Equal(new[] { 0.857f, 0f }, bars.Take(2).Select(b => (float)Math.Round(b.fillAmount, 3)));
        boss.GetComponent<BossBasic>().OnDamaged(0);
        Assert.All(bars, b => Assert.Equal(0f, b.fillAmount));
        Assert.False(boss.GetComponent<BossBasic>().enabled);
        Assert.Equal(2, se.Played.Count);
    }

    [Fact]
    public void ElfkoRingsBulletsOnTheTurntableFiresThemOneByOneAndDyingLeavesTheFinalSprite()
    {
        var boss = Boss(Scene(null, null, null), 4, typeof(DirectionSprite), typeof(ElfkoAttack));
        var elfko = boss.GetComponent<ElfkoAttack>();
        var aim = Off("Aim", typeof(AimLine)).GetComponent<AimLine>();
        var table = Make("Table", typeof(TestRotate)).transform;
        Set(elfko, "WideTimingBar", Off("Bar", typeof(LaserParent)).GetComponent<LaserParent>());
        Set(elfko, "AimLine", aim);
        Set(elfko, "TrunTable", table.GetComponent<TestRotate>());
        Set(elfko, "lightObj", Make("Light").transform);
        Set(elfko, "attacks", new[] { 9, 0, 0 });
        Set(elfko, "RapidAmount", new[] { 4, 4 });
        elfko.clips = clips;
        boss.SetActive(true);

        RunUntil(() => table.childCount == 4, 12);
        Assert.Equal(Vector3.zero, boss.transform.position);
        RunUntil(() => Shots(0).All(b => b.speed == 30), 6);
        Run(0.5f);
        Assert.Equal(0, table.childCount);
        Assert.All(Shots(0), b => Assert.Null(b.transform.parent));
        Assert.Equal(4, se.Played.Count(c => c == clips[0]));
        Assert.False(aim.gameObject.activeSelf);

        boss.GetComponent<BossBasic>().OnDamaged(0);
        Run(5);
        Assert.Same(Engine_Sprites(boss)[8].sprites[1], boss.GetComponent<SpriteRenderer>().sprite);
        Assert.False(elfko.enabled);
        Assert.False(boss.transform.GetChild(3).gameObject.activeSelf);
        Assert.Equal(4, Shots(0).Length);
    }

    [Fact]
    public void SisterChargesThenThrowsThreeBubbleRingsTheMiddleOneTurningBack()
    {
        var boss = Boss(Scene(null, null, typeof(TestRotate)), 1, typeof(DirectionSprite), typeof(Sister));
        var sister = boss.GetComponent<Sister>();
        var grid = Make("Grid", typeof(Grid));
        Make("Field").transform.SetParent(grid.transform);
        Make("Field").transform.SetParent(grid.transform);
        var sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        Set(sister, "SubSR", boss.transform.GetChild(0).GetComponent<SpriteRenderer>());
        Set(sister, "sprites", sprites);
        Set(sister, "subModule", boss.GetComponent<ParticleSystem>());
        Set(sister, "TrunTable", Make("Table").transform);
        Set(sister, "ElementShield", Off("Shield"));
        Set(sister, "attacks", new[] { 0, 9, 0, 0, 0 });
        Set(sister, "bubbleAmount", new[] { 4, 4 });
        sister.clips = clips;
        sister.ColorTime = 1;
        boss.SetActive(true);

        RunUntil(() => se.clip == clips[0], 14);
        Assert.Empty(Shots(2));
        RunUntil(() => Shots(2).Length == 12, 5);
        Assert.Equal(4, Shots(2).Count(b => b.GetComponent<TestRotate>().speed == -0.4f));
        Assert.Equal(3, se.Played.Count(c => c == clips[3]));
        boss.GetComponent<BossBasic>().OnDamaged(0);
    }

    [Fact]
    public void TRexFiresThreeVolleysOfFiveSixAndSevenShots()
    {
        var pp = Scene(null, null);
        Make("Flag").tag = "Flag";
        Make("Camera", typeof(Camera), typeof(Animator)).tag = "MainCamera";
        var boss = Boss(pp, 6, typeof(TRex));
        var trex = boss.GetComponent<TRex>();
        Set(trex, "mat", new Material((Shader)null));
        Set(trex, "HeadSprites", new[] { new Sprite(), new Sprite() });
        Set(trex, "EyeSprites", new[] { new Sprite(), new Sprite() });
        Set(trex, "attacks", new[] { 0, 0, 9, 0, 0 });
        trex.clips = clips;
        boss.SetActive(true);

        int[] volleys = new int[3];
        for (int v = 0; v < 3; v++)
        {
            RunUntil(() => Shots(0).Length > (v == 0 ? 0 : volleys[v - 1]), 10);
            volleys[v] = Shots(0).Length;
        }
        Assert.Equal(new[] { 5, 11, 18 }, volleys);
        Assert.Equal(3, se.Played.Count(c => c == clips[2]));
    }

    (EventMethodCaller, Flowchart) Events()
    {
        Scene();
        var ev = Make("Event");
        ev.tag = "Event";
        var fc = Make("Flow", typeof(Flowchart), typeof(EventMethodCaller));
        fc.transform.SetParent(ev.transform);
        return (fc.GetComponent<EventMethodCaller>(), fc.GetComponent<Flowchart>());
    }

    [Fact]
    public void BossEventsActivateTheBossAndTheKillRunsItsBlockWhichEndsTheGame()
    {
        var (ev, fc) = Events();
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

        var sm = Add<StageManager>();
        var mat = new Material((Shader)null);
        Set(sm, "PPs", Enumerable.Range(0, 3).Select(i => Add<PoolParent>()).ToArray());
        Set(Set(Set(sm, "PM", pm), "material", mat), "FloorText", Add<Text>());
        Set(Set(Set(pm, "animator", pm.gameObject.AddComponent<Animator>()), "BC2", pm.gameObject.AddComponent<BoxCollider2D>()), "rb2", pm.gameObject.AddComponent<Rigidbody2D>());
        var block = new UnityEvent();
        block.AddListener(ev.OnKilledBoss);
        fc.Blocks["KilledForest1Boss"] = block;
        Run(0.1f);
        sm.OnKilledAllEnemy(true);
        Assert.Equal(0.2f, Time.timeScale);
        Run(3);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, StageManager.timeScale);
        Assert.False(pm.canMove);
    }

    [Fact]
    public void StoryProgressGoesToTheFlowchartAndSavesForwardOnly()
    {
        var (ev, fc) = Events();
        ev.SetStoryProgressByFlow(3);
        EventMethodCaller.SetStoryProgress(2);
        ev.AssignStoryProgress();
        Assert.Equal(3, fc.GetIntegerVariable("StoryProgress"));
        Assert.Equal(3, JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(SaveFolder, "Savedata.json"))).StoryProgress);
    }

    [Fact]
    public void SkippingIsOfferedOnClearedStagesAndOnReachedFloorsOnlyForStartEvents()
    {
        var (ev, fc) = Events();
        StageSetter.StageNumber = 1;
        SaveData.gameData.StageProgress = new Vector2Int(1, 0);
        ev.CheckSkipping(true);
        Assert.True(fc.GetBooleanVariable("Skip"));
        ev.CheckSkipping(false);
        Assert.False(fc.GetBooleanVariable("Skip"));
        SaveData.gameData.StageProgress = new Vector2Int(2, 0);
        ev.CheckSkipping(false);
        Assert.True(fc.GetBooleanVariable("Skip"));
    }

    static DirectionSprites[] Engine_Sprites(GameObject boss) =>
        (DirectionSprites[])typeof(DirectionSprite).GetField("sprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(boss.GetComponent<DirectionSprite>());
}
