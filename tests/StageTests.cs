/*
 * Tests the stage loop: stage setup and its music, floor changes, enemy spawning from floor data,
 * clear rewards, the warp point and its arrow, tutorial tips and triggers, coin drops and the
 * bonus text. The fixture builders stack on each other. Audio creates an AudioManager over three
 * sources. Coins adds the hero, player movement and a pool of coins in five denominations. Floor
 * adds the stage setter, prefabs, equipment slots, Fungus flowchart, StageManager, warp, arrow and
 * EnemyManager. On sets fields while an object is inactive and only then activates it, so
 * initialisation sees them.
 */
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
    Image Cover;
    /// <summary>
    /// The first StageManager pool, holding one skill prefab. A floor change is expected to return
    /// whatever it has spawned.
    /// </summary>
    PoolParent Skills;
    Text Earned;
    /// <summary>
    /// One material shared by StageManager and the scene-move effect. Tests follow transitions
    /// through its _CircleSize and _WhiteAlpha values.
    /// </summary>
    Material Mat = new Material((Shader)null);

    /// <summary>
    /// The field list alternates names and values: f[0] names the field that f[1] is assigned to,
    /// f[2] names the one for f[3], and so on.
    /// </summary>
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

    /// <summary>
    /// The three sources are used for the intro music, the loop music and sound effects, in that
    /// order. The array is returned so tests can read each source's Played list.
    /// </summary>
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
        // The hero holds the coin counter, whose text is kept in Earned. PlayerMove sits on a Move
        // child but takes its BoxCollider2D from the hero itself.
        On<EarnedCoinCountor>(Hero, "text", Earned = T());
        var m = Child(Hero, "Move", typeof(Animator), typeof(Rigidbody2D));
        PM = On<PlayerMove>(m, "PC", New<ParryCircle>(), "SwordObj", m, "animator", m.GetComponent<Animator>(), "rb2", m.GetComponent<Rigidbody2D>(), "BC2", Hero.AddComponent<BoxCollider2D>());
        // The coin pool stays inactive until its five prefabs, worth 1, 5, 10, 50 and 100, and a
        // pool amount of 5 are set. CoinPool then finds the pool's object via its CoinPool tag.
        var go = new GameObject("Coins") { tag = "CoinPool" };
        go.SetActive(false);
        var coins = new[] { 1, 5, 10, 50, 100 }.Select(a =>
        {
            var p = Prefab("Coin", typeof(CatchPlayer));
            p.AddComponent<Coin>().amount = a;
            Set(p.AddComponent<DropThingMove>(), "CC2", p.AddComponent<CircleCollider2D>()).maxSpeed = 20;
            return p;
        }).ToArray();
        Set(go.AddComponent<PoolParent>(), "poolObj", coins).poolAmount = 5;
        CP = On<CoinPool>(go, "PM", PM);
    }

    void Floor(int stage)
    {
        Coins();
        StageSetter.StageNumber = stage;
        // The stage map and every enemy and enemy-bullet prefab are swapped for bare prefabs, so
        // the spawned objects carry only the components listed here.
        Resources.Load<StageInfos>("StageInfos").infos[stage].map = Prefab("Map");
        New<StageSetter>();
        foreach (var d in Resources.Load<EnemyData>("EnemyData").EnemyList) d.obj = Prefab("Foe", typeof(Animator), typeof(Enemy), typeof(NormalEnemyAttack));
        foreach (var b in Resources.Load<EnemyBulletData>("EnemyBulletData").Bullets) b.bulletObj = Prefab("Shot");
        var slots = Enumerable.Range(0, 4).Select(i =>
        {
            var s = Make("Slot", typeof(Image), typeof(SkillSlot));
            Child(s, "Icon", typeof(Image));
            return s.GetComponent<SkillSlot>();
        }).ToList();
        // The clear test expects the first of the two children here, New, to become active when a
        // floor is cleared.
        var eg = Make("EM", typeof(Button), typeof(PoolParent));
        eg.tag = "EquipmentManager";
        Child(eg, "New");
        Child(eg, "Open");
        EM = On<EquipmentManager>(eg, "ESSs", slots, "PT", New<ParameterText>("text", T()), "EqPSkill", Make("P", typeof(Image)).GetComponent<Image>());
        var sme = New<SceneMoveEffect>("mat", Mat);
        var events = Make("Events");
        events.tag = "Event";
        FC = Child(events, "Flow", typeof(Flowchart)).GetComponent<Flowchart>();
        // Only the first of the three pools has a prefab, and it is kept as Skills.
        var pps = new[] { Skills = New<PoolParent>("poolObj", new[] { Prefab("Skill") }), New<PoolParent>(), New<PoolParent>() };
        SM = On<StageManager>(Make("Stage"), "PPs", pps, "SME", sme, "PM", PM, "EM", EM, "FloorText", Floors = T(), "material", Mat);
        WP = On<WarpPoint>(Make("Warp", typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(ParticleSystem)), "SM", SM, "SME", sme,
            "coverimage", Cover = Make("Cover", typeof(Image)).GetComponent<Image>(), "isTutorial", stage == 0);
        Navi = Make("Navi", typeof(SpriteRenderer));
        // The arrow starts hidden, and clearing a floor is expected to show it.
        On<WarpNavi>(Navi, "WarpPoint", WP.transform).gameObject.SetActive(false);
        // This object is never activated here, so PlayerTime serves only as the reference that
        // EnemyManager and the arrow's owner are given.
        var time = new GameObject("Time");
        time.SetActive(false);
        Set(time.AddComponent<PlayerTime>(), "WarpNavi", Navi);
        var go = new GameObject("Enemies");
        go.SetActive(false);
        Set(go.AddComponent<PoolParent>(), "poolObj", new[] { Prefab("Pellet") });
        go.AddComponent<EnemyBulletPool>();
        EE = On<EnemyManager>(go, "SkillItem", Prefab("Item", typeof(CatchPlayer)), "DBT", Bonus(),
            "player", time.GetComponent<PlayerTime>(), "WP", WP, "EM", EM, "SM", SM, "CP", CP, "range", new Vector2(10, 10));
        // Both listeners run when the stage starts, and the 0.05-second run lets the first floor
        // spawn before any test continues.
        SM.unityEvent.AddListener(EE.OnStageStart);
        SM.unityEvent.AddListener(WP.OnStageStart);
        Run(0.05f);
    }

    /// <summary>
    /// Piece, the left half of the bonus text, is the image tests read for its alpha and its
    /// movement.
    /// </summary>
    DestroyedBonusText Bonus()
    {
        var bonus = Make("Bonus", typeof(RectTransform));
        Piece = Child(bonus, "L", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        Child(bonus, "R", typeof(RectTransform), typeof(Image));
        return bonus.AddComponent<DestroyedBonusText>();
    }

    static TutorialTextBox Box(Text text)
    {
        return On<TutorialTextBox>(Make("Box", typeof(RectTransform), typeof(Image)), "textBox", text, "Color", Color.white);
    }

    void KillAll()
    {
        // Iterates over a copy so that removals from EE.enemies during the loop cannot disturb the
        // enumeration.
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
        // No music plays within 0.1 seconds. By 0.25 seconds the first normal BGM clip has played
        // once, with the low-pass filter on.
        Assert.Empty(au[0].Played);
        Run(0.15f);
        Assert.Equal(info.NormalBGM[0], au[0].Played.Single());
        Assert.True(au[0].GetComponent<AudioLowPassFilter>().enabled);
        // Boss music starts with a fade speed of -2. The loop source still lacks the second boss
        // clip at 0.6 seconds and holds it at 0.75.
        ss.StartBossBGM();
        Assert.Equal(-2, AudioManager.Instance.Fadespeed);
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
        KillAll();
        var shot = Skills.ReturnObj(Vector3.zero, Quaternion.identity);
        StageManager.remainedFloor = 2;
        SM.OnMoveFloor();
        Run(0.95f);
        Assert.Equal(0, Mat.GetFloat("_CircleSize"));
        Assert.Equal(1, StageManager.FloorNumber);
        Assert.True(shot.activeSelf);
        Run(0.1f);
        Assert.Equal((2, 1, 2), (StageManager.FloorNumber, StageManager.remainedFloor, StageSetter.FloorStrengthIndex));
        Assert.Equal("Floor 2", Floors.text);
        Assert.Equal(5, EE.enemies.Count);
        Assert.Equal(1, StageManager.timeScale);
        Assert.False(shot.activeSelf || EM.GetComponent<Button>().interactable);
        // The Forest1 flowchart block runs only 1.1 seconds later, by which time the player is
        // stopped and the circle is opening again.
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
        var all = Enumerable.Range(0, 40).SelectMany(i =>
        {
            EE.OnStageStart();
            return EE.enemies.Select(o => o.GetComponent<Enemy>()).ToList();
        }).ToList();
        foreach (var e in all)
        {
            Assert.Contains(e.index, new[] { 0, 3 });
            Assert.True(Mathf.Abs(e.transform.position.x) >= 2 && Mathf.Abs(e.transform.position.y) >= 2);
            Assert.Equal((int)(list[e.index].HP_Mag * 28), e.CurrentHp);
            Assert.Equal((list[e.index].coin, list[e.index].exp, list[e.index].canKnockback), (e.coin, e.EXP, e.canKnockBack));
            Assert.Equal(list[e.index].elementMags, e.elementMags);
        }
        // Weights 3 : 1 over 160 enemies.
        Assert.InRange(all.Count(e => e.index == 0), 95, 145);
        // One more restart must destroy the previous enemies within a frame and leave two indexes
        // in the enemy bullet pool.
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
        Run(0.02f);
        Assert.InRange(Mat.GetFloat("_WhiteAlpha"), 0.9f, 1);
    }

    [Fact]
    public void StandingInTheWarpForASecondMovesTheFloorAndTheArrowPointsAway()
    {
        Floor(1);
        // Squaring each coordinate and dividing by 9 gives (9, 9), so the warp stands at ±9 on
        // both axes.
        Assert.Equal(new Vector2(9, 9), Vector2.Scale(WP.transform.position, WP.transform.position) / 9);
        KillAll();
        var arrow = Navi.GetComponent<SpriteRenderer>();
        // One update leaves the arrow nearly transparent, and thirty more bring it fully visible.
        Navi.GetComponent<WarpNavi>().UpdateMethod();
        Assert.InRange(arrow.color.a, 0.01f, 0.1f);
        for (int i = 0; i < 30; i++) Navi.GetComponent<WarpNavi>().UpdateMethod();
        Assert.Equal(1, arrow.color.a, 3);
        var w = WP.transform.position;
        // The arrow's z rotation must equal the angle of the direction from the warp toward the
        // origin, plus 45. For a warp at (9, 9), atan2(-9, -9) is -135, so z is -90, which reads
        // as 270.
        Assert.Equal(1, Mathf.Cos((Mathf.Atan2(-w.y, -w.x) * Mathf.Rad2Deg + 45 - Navi.transform.eulerAngles.z) * Mathf.Deg2Rad), 3);
        // Leaving the warp for 0.1 seconds restarts the wait, so 0.9 seconds of the second stay
        // leaves the floor at 1. After 1.2 seconds more, floor 2 has begun.
        Hero.transform.position = WP.transform.position;
        Run(0.5f);
        Hero.transform.position = Vector3.one * 30;
        Run(0.1f);
        Hero.transform.position = WP.transform.position;
        Run(0.9f);
        Assert.Equal(1, StageManager.FloorNumber);
        Run(1.2f);
        Assert.Equal(2, StageManager.FloorNumber);
    }

    [Fact]
    public void WarpIsDimPastTheSavedProgressAndFrozenWhileEquipmentIsOpen()
    {
        // With saved progress at (1, 0), the warp starts with its collider off and its red channel
        // at 0.2.
        Floor(1);
        SaveData.gameData.StageProgress = new Vector2Int(1, 0);
        WP.OnStageStart();
        Assert.False(WP.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0.2f, WP.GetComponent<SpriteRenderer>().color.r, 3);
        KillAll();
        // While the equipment panel is opened through OnButton(false), three seconds on the warp
        // still leave the floor at 1.
        EM.OnButton(false);
        Hero.transform.position = WP.transform.position;
        Run(3f);
        Assert.Equal(1, StageManager.FloorNumber);
    }

    [Fact]
    public void TutorialWarpFadesTheCoverSetsProgressAndGoesToTitle()
    {
        // In the tutorial every drop is a coin, and no clip whose name starts with tutorial has
        // played. Standing on the warp fades the cover about halfway by 0.5 seconds. By 1.6
        // seconds the story and stage progress are saved and the Title scene is loaded.
        Floor(0);
        KillAll();
        Assert.Equal(Active<Coin>(), Active<CatchPlayer>());
        Run(0.3f);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>().SelectMany(a => a.Played), c => c.name.StartsWith("tutorial"));
        Hero.transform.position = WP.transform.position;
        Run(0.5f);
        Assert.InRange(Cover.color.a, 0.4f, 0.6f);
        Run(1.1f);
        Assert.Equal((new Vector2Int(1, 0), 2), (SaveData.gameData.StageProgress, SaveData.gameData.StoryProgress));
        Assert.Contains("Title", Engine.LoadedScenes);
    }

    [Fact]
    public void LastFloorKillStartsTheBossEffectInsteadOfTheBonus()
    {
        // With one floor left, the final kill slows time to 0.2 and keeps the bonus piece hidden.
        // 2.6 seconds later, KilledForest1Boss has run, the player is stopped and time is back at
        // 1.
        Floor(1);
        bool ran = false;
        FC.Blocks["KilledForest1Boss"] = new UnityEvent();
        FC.Blocks["KilledForest1Boss"].AddListener(() => ran = true);
        StageManager.remainedFloor = 1;
        KillAll();
        Assert.Equal((0.2f, 0f), (Time.timeScale, Piece.color.a));
        Run(2.6f);
        Assert.True(ran && !PM.canMove && Time.timeScale == 1);
    }

    [Fact]
    public void TutorialTipsShowInTurnStoreTheStepAndEnd()
    {
        // Tip a shows at once with step 1. Tip b appears about ten seconds after the kills, and
        // step 2 is stored ten seconds after that. Tip c follows the next Initialize, d and step 4
        // follow the next clear, and the tips object is destroyed after the last Initialize.
        Floor(0);
        var text = T();
        var tips = On<StageTutorial>(Make("Tips"), "TTB", Box(text), "EE", EE, "SM", SM, "Texts", new[] { "a", "b", "c", "d" });
        Run(0.05f);
        Assert.Equal(("a", 1), (text.text, SaveData.gameData.StageTutorial));
        KillAll();
        Run(9.8f);
        Assert.Equal("a", text.text);
        Run(0.3f);
        Assert.Equal("b", text.text);
        Run(10.3f);
        Assert.Equal(("b", 2), (text.text, SaveData.gameData.StageTutorial));
        SM.Initialize();
        Assert.Equal("c", text.text);
        Run(10.2f);
        Assert.Equal("c", text.text);
        KillAll();
        Run(0.05f);
        Assert.Equal(("d", 4), (text.text, SaveData.gameData.StageTutorial));
        SM.Initialize();
        Run(0.05f);
        Assert.True(tips == null);
    }

    [Fact]
    public void TutorialTriggerShowsItsTextWhileTheHeroIsInside()
    {
        // While the hero is inside the trigger, the box shows Spin at full height. Moving the hero
        // to (30, 30, 30) shrinks the box to zero within 1.1 seconds.
        Coins();
        var text = T();
        var box = Box(text);
        On<TutorialTextSetter>(Make("Tip", typeof(BoxCollider2D)), "TTB", box, "text", "Spin");
        Run(1.1f);
        Assert.Equal(("Spin", 1f), (text.text, box.transform.localScale.y));
        Hero.transform.position = Vector3.one * 30;
        Run(1.1f);
        Assert.Equal(0, box.transform.localScale.y);
    }

    [Fact]
    public void DroppedCoinsScatterThenHomeOnTheHeroAndAddUp()
    {
        // Dropping 115 at (4, 0) makes eight coins. None are collected within 0.25 seconds. After
        // three more seconds all are gone, and the counter and its text both read 138.
        Coins();
        Run(0.02f);
        CP.DropCoin(115, new Vector3(4, 0, 0));
        Assert.Equal(8, Active<Coin>());
        Run(0.25f);
        Assert.Equal(0, Hero.GetComponent<EarnedCoinCountor>().earnedCoin);
        Run(3f);
        Assert.Equal((138, "138"), (Hero.GetComponent<EarnedCoinCountor>().earnedCoin, Earned.text));
        Assert.Equal(0, Active<Coin>());
    }

    [Fact]
    public void BonusTextStaysHiddenUntilAFloorIsClearedThenSplitsAndFades()
    {
        // The left piece stays transparent until OnDestroyedAllEnemies. It then shows, moves past
        // x 0.2 within a second, and is transparent again 1.2 seconds later.
        Audio();
        var bonus = Bonus();
        Run(0.05f);
        Assert.Equal(0, Piece.color.a);
        bonus.OnDestroyedAllEnemies();
        Assert.Equal(1, Piece.color.a);
        Run(1f);
        Assert.True(Piece.transform.position.x > 0.2f);
        Run(1.2f);
        Assert.Equal(0, Piece.color.a);
    }
}
