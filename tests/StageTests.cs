using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StageTests : Host
{
    GameObject Hero;
    PlayerMove PM;
    CoinPool CP;
    StageManager SM;
    EnemyManager EE;
    EquipmentManager EM;
    WarpPoint WP;
    Flowchart FC;
    GameObject Navi;
    Text Floors;
    Image Piece;
    Material Mat = new Material((Shader)null);

    static T On<T>(GameObject go, params object[] f) where T : Component
    {
        go.SetActive(false);
        var c = go.AddComponent<T>();
        for (int i = 0; i < f.Length; i += 2) Set(c, (string)f[i], f[i + 1]);
        go.SetActive(true);
        return c;
    }

    static T New<T>(params object[] f) where T : Component => On<T>(new GameObject(typeof(T).Name), f);
    static Text T() => Make("Text", typeof(Text)).GetComponent<Text>();
    static GameObject Child(GameObject parent, string name, params System.Type[] c)
    {
        var go = Make(name, c);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static AudioSource[] Audio()
    {
        Save();
        var s = Enumerable.Range(0, 3).Select(i => Make("A", typeof(AudioSource), typeof(AudioLowPassFilter)).GetComponent<AudioSource>()).ToArray();
        var c = AudioClip.Create("c", 1, 1, 1, false);
        New<AudioManager>("BGM_intro", s[0], "BGM_loop", s[1], "SE", s[2], "CommonSE", new[] { c, c, c });
        return s;
    }

    void Coins()
    {
        Audio();
        Hero = Make("Hero", typeof(CircleCollider2D));
        Hero.tag = "Player";
        On<EarnedCoinCountor>(Hero, "text", T());
        PM = On<PlayerMove>(Child(Hero, "Move"), "PC", New<ParryCircle>(), "SwordObj", Make("Sword"));
        var go = new GameObject("Coins") { tag = "CoinPool" };
        go.SetActive(false);
        var coins = new[] { 1, 5, 10, 50, 100 }.Select(a =>
        {
            var p = Prefab("Coin", typeof(CircleCollider2D), typeof(Coin), typeof(CatchPlayer), typeof(DropThingMove));
            p.GetComponent<Coin>().amount = a;
            p.GetComponent<DropThingMove>().maxSpeed = 20;
            Set(p.GetComponent<DropThingMove>(), "CC2", p.GetComponent<CircleCollider2D>());
            return p;
        }).ToArray();
        Set(go.AddComponent<PoolParent>(), "poolObj", coins).poolAmount = 5;
        CP = On<CoinPool>(go, "PM", PM);
    }

    void Floor(int stage)
    {
        Coins();
        StageSetter.StageNumber = stage;
        Resources.Load<StageInfos>("StageInfos").infos[stage].map = Prefab("Map");
        New<StageSetter>();
        foreach (var d in Resources.Load<EnemyData>("EnemyData").EnemyList) d.obj = Prefab("Foe", typeof(Enemy), typeof(NormalEnemyAttack));
        foreach (var b in Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets) b.bulletObj = Prefab("Shot");
        var slots = Enumerable.Range(0, 4).Select(i =>
        {
            var s = Make("Slot", typeof(Image), typeof(SkillSlot));
            Child(s, "Icon", typeof(Image));
            return s.GetComponent<SkillSlot>();
        }).ToList();
        var eg = Make("EM", typeof(Button), typeof(PoolParent));
        eg.tag = "EquipmentManager";
        Child(eg, "New");
        Child(eg, "Open");
        EM = On<EquipmentManager>(eg, "ESSs", slots, "PT", New<ParameterText>("text", T()), "EqPSkill", Make("P", typeof(Image)).GetComponent<Image>());
        var sme = New<SceneMoveEffect>("mat", Mat);
        var events = Make("Events");
        events.tag = "Event";
        FC = Child(events, "Flow", typeof(Flowchart)).GetComponent<Flowchart>();
        var pps = new[] { New<PoolParent>(), New<PoolParent>(), New<PoolParent>() };
        SM = On<StageManager>(Make("Stage"), "PPs", pps, "SME", sme, "PM", PM, "EM", EM, "FloorText", Floors = T(), "material", Mat);
        WP = On<WarpPoint>(Make("Warp", typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(ParticleSystem)), "SM", SM, "SME", sme,
            "coverimage", Make("Cover", typeof(Image)).GetComponent<Image>(), "isTutorial", stage == 0);
        Navi = Make("Navi", typeof(SpriteRenderer));
        On<WarpNavi>(Navi, "WarpPoint", WP.transform).gameObject.SetActive(false);
        var time = new GameObject("Time");
        time.SetActive(false);
        Set(time.AddComponent<PlayerTime>(), "WarpNavi", Navi);
        var bonus = Make("Bonus", typeof(RectTransform));
        Piece = Child(bonus, "L", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        Child(bonus, "R", typeof(RectTransform), typeof(Image));
        var go = new GameObject("Enemies");
        go.SetActive(false);
        Set(go.AddComponent<PoolParent>(), "poolObj", new[] { Prefab("Pellet") });
        go.AddComponent<EnemyBulletPool>();
        EE = On<EnemyManager>(go, "SkillItem", Prefab("Item", typeof(CatchPlayer)), "DBT", bonus.AddComponent<DestroyedBonusText>(),
            "player", time.GetComponent<PlayerTime>(), "WP", WP, "EM", EM, "SM", SM, "CP", CP, "range", new Vector2(10, 10));
        SM.unityEvent.AddListener(EE.OnStageStart);
        SM.unityEvent.AddListener(WP.OnStageStart);
        Run(0.05f);
    }

    void KillAll()
    {
        foreach (var e in EE.enemies.ToList()) EE.OnEnemyKilled(e.transform.position);
    }

    static int Active<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

    [Fact]
    public void StageSetupKeepsItsEventPlacesTheMapAndPlaysItsBgm()
    {
        var au = Audio();
        StageSetter.StageNumber = 1;
        var info = Resources.Load<StageInfos>("StageInfos").infos[1];
        info.map = Prefab("Map", typeof(Grid));
        var events = new[] { Make("E0"), Make("E1") };
        var ss = On<StageSetter>(Make("Setter"), "EventObjs", events);
        Run(0.1f);
        Assert.True(events[0] == null && events[1] != null);
        Assert.Equal(1, StageSetter.FloorStrengthIndex);
        Assert.Single(Object.FindObjectsOfType<Grid>());
        Assert.Empty(au[0].Played);
        Run(0.15f);
        Assert.Equal(info.NormalBGM[0], au[0].Played.Single());
        Assert.True(au[0].GetComponent<AudioLowPassFilter>().enabled);
        ss.StartBossBGM();
        Run(0.6f);
        Assert.NotEqual(info.BossBGM[1], au[1].clip);
        Run(0.15f);
        Assert.Equal(info.BossBGM[1], au[1].clip);
    }

    [Fact]
    public void MovingFloorRaisesTheFloorAndTheLastFloorRunsTheStageBlock()
    {
        Floor(1);
        bool ran = false;
        FC.Blocks["Forest1"] = new UnityEvent();
        FC.Blocks["Forest1"].AddListener(() => ran = true);
        StageManager.remainedFloor = 2;
        SM.OnMoveFloor();
        Run(0.95f);
        Assert.Equal(0, Mat.GetFloat("_CircleSize"));
        Assert.Equal(1, StageManager.FloorNumber);
        Run(0.1f);
        Assert.Equal((2, 1, 2), (StageManager.FloorNumber, StageManager.remainedFloor, StageSetter.FloorStrengthIndex));
        Assert.Equal("Floor 2", Floors.text);
        Assert.Equal(5, EE.enemies.Count);
        Assert.False(ran);
        Run(1.1f);
        Assert.True(ran && !PM.canMove);
        Assert.True(Mat.GetFloat("_CircleSize") > 0);
    }

    [Fact]
    public void EnemiesSpawnFromTheFloorDataAwayFromTheCentreWithScaledHp()
    {
        Floor(1);
        var list = Resources.Load<EnemyData>("EnemyData").EnemyList;
        Assert.Equal(4, EE.enemies.Count);
        foreach (var e in EE.enemies.Select(o => o.GetComponent<Enemy>()))
        {
            Assert.Contains(e.index, new[] { 0, 3 });
            Assert.True(Mathf.Abs(e.transform.position.x) >= 2 && Mathf.Abs(e.transform.position.y) >= 2);
            Assert.Equal((int)(list[e.index].HP_Mag * 28), e.CurrentHp);
            Assert.Equal((list[e.index].coin, list[e.index].canKnockback), (e.coin, e.canKnockBack));
        }
        var old = EE.enemies.ToList();
        EE.OnStageStart();
        Run(0.02f);
        Assert.All(old, o => Assert.True(o == null));
        Assert.Equal(2, EE.GetComponent<EnemyBulletPool>().bulletsIndexes.Count);
    }

    [Fact]
    public void ClearingAFloorDropsCoinsAndSkillsAndOpensTheWarp()
    {
        Floor(1);
        Assert.True(WP.GetComponent<BoxCollider2D>().enabled);
        KillAll();
        Assert.Equal(8, Active<Coin>());
        Assert.True(Active<CatchPlayer>() - 8 >= 1);
        Assert.True(EM.GetComponent<Button>().interactable && EM.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Navi.activeSelf);
        Assert.Equal(0, StageManager.timeScale);
        Assert.Equal(1, Piece.color.a);
    }
}
