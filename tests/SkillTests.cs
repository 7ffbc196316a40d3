/*
 * Tests the active-skill system from the long-press skill picker, through each skill's firing
 * pattern, to how skill bullets behave once spawned, all in a scene built from Host helpers. Each
 * test builds only what it needs. Bullets runs Save and Audio and fills a three-slot bullet pool.
 * Foe adds a 100 HP enemy, Parent spawns a skill parent bound to that pool, and Picker wires the
 * player, director, camera, canvas and selector around the equipped skills. Pick drives the
 * pointer through a press, a hold and a release, and Run advances time so assertions see the state
 * after those frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests : Host
{
    /// <summary>
    /// The AudioManager sends sound effects and both music tracks to this one source, so its Played
    /// list shows every clip the tests trigger.
    /// </summary>
    AudioSource se;
    /// <summary>
    /// The pool that Bullets builds. Skill parents and the selector draw from it, and several tests
    /// spawn bullets from it directly with ReturnObj.
    /// </summary>
    PoolParent pp;
    SkillSelector ss;
    /// <summary>
    /// The selector's four icons. The first test reads the first icon's fillAmount while that slot
    /// is cooling down.
    /// </summary>
    Image[] icons;
    GameObject player;

    /// <summary>
    /// Each call creates a separate clip object, so tests can tell clips apart by reference.
    /// </summary>
    static AudioClip Clip() => AudioClip.Create("c", 10, 1, 10, false);
    /// <summary>
    /// FindObjectsOfType skips inactive objects, so pooled bullets that are not in use never appear
    /// in this list.
    /// </summary>
    static BulletMove[] Active() => Object.FindObjectsOfType<BulletMove>();
    /// <summary>
    /// Rounds to whole degrees before wrapping into 0 to 359. A raw angle of 359.9999 rounds to 360
    /// and becomes 0, which lets angle lists be compared exactly.
    /// </summary>
    static float Z(Component c) => (float)System.Math.Round(c.transform.eulerAngles.z) % 360;
    /// <summary>
    /// Maps picker units to screen pixels around (540, 960), at 192 pixels per unit. For example,
    /// At(-2, 2) gives (156, 1344).
    /// </summary>
    static Vector2 At(float x, float y) => new Vector2(540 + 192 * x, 960 + 192 * y);

    /// <summary>
    /// One source serves as SE, BGM_intro and BGM_loop, with two generated clips as the common
    /// sounds.
    /// </summary>
    void Audio()
    {
        se = Make("SE", typeof(AudioSource), typeof(AudioLowPassFilter)).GetComponent<AudioSource>();
        var am = Add<AudioManager>();
        Set(am, "SE", se); Set(am, "BGM_intro", se); Set(am, "BGM_loop", se);
        Set(am, "CommonSE", new[] { Clip(), Clip() });
    }

    // A skill bullet prefab in the bullet pool's three slots, as EquipmentManager fills them.
    GameObject Bullets(int index, params System.Type[] more)
    {
        Save(); Audio();
        var b = Prefab("Bullet", new[] { typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BulletMove) }.Concat(more).ToArray());
        // DatabaseIndex chooses which skill entry the bullet takes its data from, as the
        // skill-bullet data test checks.
        b.GetComponent<BulletMove>().isPlayers = true;
        b.GetComponent<BulletMove>().DatabaseIndex = index;
        var go = new GameObject("Pool");
        // The pool object stays inactive while its fields are set, so PoolParent's activation code
        // sees isBulletPool, the amount and all three prefabs at once.
        go.SetActive(false);
        pp = go.AddComponent<PoolParent>();
        Set(pp, "isBulletPool", true);
        pp.poolAmount = 3;
        pp.poolObj = new[] { b, b, b };
        go.SetActive(true);
        return b;
    }

    Enemy Foe(float x, float y)
    {
        var em = new GameObject("EM");
        // This manager object is never activated here, so its lifecycle code never runs. It only
        // gives the enemy an EE holding two clips.
        em.SetActive(false);
        var go = Make("Enemy", typeof(CircleCollider2D), typeof(NormalEnemyAttack), typeof(Slime), typeof(Enemy));
        go.layer = 8;
        go.transform.position = new Vector3(x, y, 0);
        var e = go.GetComponent<Enemy>();
        e.CurrentHp = 100;
        e.EE = Set(em.AddComponent<EnemyManager>(), "clips", new[] { Clip(), Clip() });
        return e;
    }

    /// <summary>
    /// Builds a skill parent of type T beside a SkillParentCatcher that carries the amount, an ATK
    /// of 10 and the shared pool. The tests then watch the bullets the parent draws.
    /// </summary>
    T Parent<T>(int amount) where T : Component
    {
        var go = Make(typeof(T).Name, typeof(SkillParentCatcher), typeof(T));
        var spc = go.GetComponent<SkillParentCatcher>();
        spc.Amount = amount; spc.ATK = 10; spc.PP = pp;
        return go.GetComponent<T>();
    }

    // The stage's picker: player, director, canvas, selector and its icons.
    void Picker(params ActiveSkillItemData[] items)
    {
        // The prefab built for skill index 0 doubles as the selector's blankBullet.
        var blank = Bullets(0);
        // ToList forces Select to run purely for its side effect: item i is written into equipped
        // slot i.
        items.Select((item, i) => SaveData.gameData.equipingASkills[i] = item).ToList();
        player = Make("Player", typeof(PlayerTime));
        Set(player.GetComponent<PlayerTime>(), "hpBar", Add<Image>());
        var pm = Make("Move", typeof(ParryCircle), typeof(PlayerMove)).GetComponent<PlayerMove>();
        pm.transform.SetParent(player.transform);
        Set(Set(pm, "PC", pm.GetComponent<ParryCircle>()), "SwordObj", pm.gameObject);
        var director = Make("Director");
        // The director is turned to 90 degrees. The three-bullet fan the first test expects, at
        // 75, 90 and 105, is centred on that angle.
        director.transform.rotation = Quaternion.Euler(0, 0, 90);
        var cam = Add<Camera>();
        var canvas = Make("Canvas", typeof(RectTransform), typeof(SkillCanvas)).GetComponent<SkillCanvas>();
        ss = Add<SkillSelector>();
        ss.transform.SetParent(canvas.transform);
        ss.blankBullet = blank;
        icons = Enumerable.Range(0, 4).Select(i => Add<Image>()).ToArray();
        // Set returns its target, so each chain assigns several fields of one component in turn.
        Set(Set(Set(Set(Set(ss, "icons", icons), "_camera", cam), "player", player), "director", director), "PP", pp);
        Set(Set(Set(canvas, "_camera", cam), "SS", ss), "PM", pm);
    }

    // Opens the picker at (0, 2), releases at (x, 2 + y).
    static void Pick(float x, float y)
    {
        // The 0.35-second hold is the time after which the first test finds the selector open. The
        // release is followed by one short frame so the selection can take effect.
        Engine.SetPointer(true, At(0, 2));
        Run(0.35f);
        Engine.SetPointer(false, At(x, 2 + y));
        Run(0.02f);
    }

    static GameObject Dialog()
    {
        // The panel gets five children: child 1 is the message Text, and the others are buttons.
        // Buttons 2 to 4 each carry a Text label, which gives the three labels the boss-floor test
        // reads from ButtonTexts.
        var dialog = Prefab("Dialog", typeof(DialogBox));
        var panel = Make("Panel").transform;
        panel.SetParent(dialog.transform);
        for (int i = 0; i < 5; i++)
        {
            var child = i == 1 ? Make("Text", typeof(Text)) : Make("Button");
            child.transform.SetParent(panel);
            if (i > 1) Make("Label", typeof(Text)).transform.SetParent(child.transform);
        }
        return dialog;
    }

    /// <summary>
    /// A left release picks slot 0, whose entry (0, 5, 3, 1) fires three bullets. The chained
    /// assignment stores a fresh clip both in the skill data and in clip, so that exact clip can be
    /// found among the played sounds.
    /// </summary>
    [Fact]
    public void LongPressOpensPickerAndReleaseFiresSkillWithSoundAndCooldown()
    {
        Picker(new ActiveSkillItemData(0, 5, 3, 1));
        var clip = Resources.Load<PlayerActiveSkill>("ASkills").skillList[0].clip = Clip();
        Engine.SetPointer(true, At(0, 2));
        Run(0.35f);
        // Once the selector is open, it is expected at y 2, the height of the press.
        Assert.Equal(2f, ss.transform.position.y, 3);
        Engine.SetPointer(false, At(-2, 2));
        Run(0.02f);

        Assert.Equal(new float[] { 75, 90, 105 }, Active().Select(Z).OrderBy(z => z));
        Assert.Contains(clip, se.Played);
        // The cooldown has been running for 1.5 seconds at this point, and the slot's icon is
        // expected to be roughly half filled.
        Run(1.5f);
        Assert.InRange(icons[0].fillAmount, 0.45f, 0.55f);
    }

    /// <summary>
    /// Slot 0 holds skill 6 and slot 1 holds skill 0. A left pick and then an up pick must
    /// therefore play skill 6's clip before skill 0's.
    /// </summary>
    [Fact]
    public void EachSkillPlaysItsOwnClipFromTheData()
    {
        Picker(new ActiveSkillItemData(6, 5, 3, 1), new ActiveSkillItemData(0, 5, 3, 1));
        var skills = Resources.Load<PlayerActiveSkill>("ASkills").skillList;
        var clips = new[] { skills[6].clip, skills[0].clip };
        Pick(-2, 0);
        Pick(0, 2);
        // Checking for null first means the ordered comparison can only pass on real clips.
        Assert.All(clips, Assert.NotNull);
        // Filtering Played down to these two clips drops the common sounds and leaves only the
        // order of the skill sounds.
        Assert.Equal(clips, se.Played.Where(clips.Contains));
    }

    [Fact]
    public void EmptySlotCentreAndCooldownFireNothing()
    {
        // Slot 1 holds an entry with zero attack and zero amount. Four blocked cases are tried in
        // turn: a player that cannot move, motion state 2, slot 1, and a release only 0.3 units
        // from the centre. None of them may fire.
        Picker(new ActiveSkillItemData(0, 5, 3, 1), new ActiveSkillItemData(15, 0, 0, 1));
        var pm = player.GetComponentInChildren<PlayerMove>();
        pm.canMove = false;
        Pick(-2, 0);
        pm.canMove = true;
        pm.motionState = 2;
        Pick(-2, 0);
        pm.motionState = 0;
        Pick(0, 2);
        Pick(0.3f, 0);
        Assert.Empty(Active());
        // The release near the centre leaves the selector disabled.
        Assert.False(ss._enable);
        // The first of these picks fires three bullets and starts the slot's cooldown. The
        // immediate second pick adds nothing, so the count stays at 3 rather than 6.
        Pick(-2, 0);
        Pick(-2, 0);
        Assert.Equal(3, Active().Length);
    }

    [Fact]
    public void RetreatAsksYesNoAndConfirmEndsGameByEscape()
    {
        Picker(new ActiveSkillItemData(0, 5, 3, 1));
        Engine.ProvidePrefab("Dialog", Dialog());
        // A release two units below the press asks whether to retreat, and the game pauses at a
        // time scale of 0 while the question is shown.
        Pick(0, -2);
        Assert.Equal("撤退しますか？", DialogSetter.text.text);
        Assert.Equal(0, Time.timeScale);

        // Pressing the dialog's button is expected to zero StageManager's time scale and stop the
        // player.
        Object.FindObjectOfType<DialogBox>().OnButton();
        Assert.Equal(0, StageManager.timeScale);
        Assert.False(player.GetComponentInChildren<PlayerMove>().canMove);
    }

    [Fact]
    public void BossFloorPauseShowsOkAndReusedDialogClosesRestoringTime()
    {
        Picker(new ActiveSkillItemData(0, 5, 3, 1));
        Engine.ProvidePrefab("Dialog", Dialog());
        // With one floor left, the same downward pick shows only the third button. A later
        // ShowDialog must reuse the same dialog object and switch it back to the first two
        // buttons.
        StageManager.remainedFloor = 1;
        Pick(0, -2);
        var dialog = DialogSetter.DialogObj;
        Assert.Equal(new[] { false, false, true }, DialogSetter.ButtonTexts.Select(t => t.transform.parent.gameObject.activeSelf));
        Assert.Equal("再開", DialogSetter.ButtonTexts[2].text);
        Assert.Equal((0f, 0f), (Time.timeScale, WarpPoint.warpTimeScale));

        DialogSetter.ShowDialog(new DialogInfo(DialogType.YesNo, "?", new[] { "a", "b", "" }, true, player, "EndGame"));
        Assert.Same(dialog, DialogSetter.DialogObj);
        Assert.Equal(new[] { true, true, false }, DialogSetter.ButtonTexts.Select(t => t.transform.parent.gameObject.activeSelf));
        // HideBox closes the dialog over time. After 0.3 seconds it is inactive and both time
        // scales are back at 1.
        dialog.GetComponent<DialogBox>().HideBox();
        Run(0.3f);
        Assert.False(dialog.activeSelf);
        Assert.Equal((1f, 1f), (Time.timeScale, WarpPoint.warpTimeScale));
    }

    [Fact]
    public void FixedRangeKeepsBothEdgesAndDividesFullCircleEvenly()
    {
        // Each entry fires four bullets. Skill 3 keeps both edges of its range, so 60 to 120 split
        // into 60 / (4 - 1) = 20-degree steps gives 60, 80, 100 and 120. Skill 7 divides the full
        // circle, so 360 / 4 = 90 gives 0, 90, 180 and 270.
        Picker(new ActiveSkillItemData(3, 5, 4, 1), new ActiveSkillItemData(7, 5, 4, 1));
        Pick(-2, 0);
        Pick(0, 2);
        Assert.Equal(new float[] { 0, 60, 80, 90, 100, 120, 180, 270 }, Active().Select(Z).OrderBy(z => z));
    }

    [Fact]
    public void RandomShotFiresCountAndDirectionParentCarriesItem()
    {
        // Skill 1 fires three bullets, all from the player's position. Skill 2's parent is
        // replaced by a bare prefab, so its SkillParentCatcher can be checked for ATK 6 and Amount
        // 4 from the entry, EquipIndex 1 for slot 1, and the shared pool.
        Picker(new ActiveSkillItemData(1, 8, 3, 1), new ActiveSkillItemData(2, 6, 4, 1));
        Resources.Load<PlayerActiveSkill>("ASkills").skillList[2].ParentObj = Prefab("Orbit", typeof(SkillParentCatcher));
        player.transform.position = new Vector3(1, 1, 0);
        Pick(-2, 0);
        Assert.All(Active(), b => Assert.Equal(player.transform.position, b.transform.position));
        Assert.Equal(3, Active().Length);
        Pick(0, 2);
        var spc = Object.FindObjectOfType<SkillParentCatcher>();
        Assert.Equal((6, 4, 1, pp), (spc.ATK, spc.Amount, spc.EquipIndex, spc.PP));
        Assert.Equal(player.transform.position, spc.transform.position);
    }

    [Fact]
    public void SkillBulletTakesDataFliesUpAndStopsOnHit()
    {
        // The bullet is spawned at z 90, so transform.up points along negative x. At speed 8 it
        // covers 4 units in 0.5 seconds and reaches the foe at x -4.
        Bullets(3);
        SaveData.gameData.equipingASkills[0] = new ActiveSkillItemData(3, 7, 1, 1);
        var foe = Foe(-4, 0);
        var b = pp.ReturnObj(Vector3.zero, Quaternion.Euler(0, 0, 90)).GetComponent<BulletMove>();
        Run(0.02f);
        // After one frame the bullet has taken ATK 7 and element 1 from slot 0, along with its
        // speed, its scale and a 0.7 red channel.
        Assert.Equal((7, 1, 8f, 1f, 0.7f), (b.ATK, b.Element, b.speed, b.transform.localScale.x, b.GetComponent<SpriteRenderer>().color.r));
        Run(0.5f);
        // The hit takes exactly the bullet's ATK: 100 - 7 = 93. The bullet then stops, and half a
        // second later it is back in the pool.
        Assert.Equal(93, foe.CurrentHp);
        Assert.Equal(0, b.speed);
        Run(0.5f);
        Assert.False(b.gameObject.activeSelf);
    }

    [Fact]
    public void PenetratingBulletFliesOnTillOffArenaAndStillOneEndsWithLife()
    {
        Bullets(6);
        SaveData.gameData.equipingASkills[0] = new ActiveSkillItemData(6, 4, 1, 1);
        var foe = Foe(3, 0);
        // At z -90, transform.up points along positive x. The needle passes through the foe at x 3
        // and must still be flying past x 6, while the second bullet stays where it was spawned.
        var needle = pp.ReturnObj(Vector3.zero, Quaternion.Euler(0, 0, -90), 0, 6);
        var still = pp.ReturnObj(Vector3.zero, Quaternion.identity, 1, 7);
        Run(0.5f);
        Assert.True(foe.CurrentHp < 100);
        Assert.True(needle.transform.position.x > 6);
        // By 1.1 seconds both the needle and the stationary bullet have returned to the pool.
        Run(0.6f);
        Assert.False(needle.activeSelf);
        Assert.False(still.activeSelf);
    }

    [Fact]
    public void CrossFireShootsCentreThenFourArmsToEdge()
    {
        Bullets(2);
        // The CrossFireBase parent has an amount of 5. It fires one bullet at the centre first,
        // then five along each of four arms, so 1 + 4 × 5 = 21 bullets reach 9.5 on x and -9.5 on
        // y.
        var cross = Parent<CrossFireBase>(5);
        Run(0.02f);
        Assert.Single(Active());
        Run(1f);
        var at = Active().Select(b => b.transform.position).ToList();
        Assert.Equal(21, at.Count);
        Assert.Single(at, p => p == Vector3.zero);
        Assert.Equal((9.5f, -9.5f), (at.Max(p => p.x), at.Min(p => p.y)));
        // Comparing with null uses Unity's overloaded equality, which is true once the base has
        // destroyed itself.
        Assert.True(cross == null);
    }

    [Fact]
    public void NightCityBulletsAppearAsCircleGrowsAndVanishAsItShrinks()
    {
        // NightCity bullets fill a circle of radius 2 as it grows. By 1.45 seconds every remaining
        // bullet lies inside radius 1, and by 1.65 seconds none are left and the parent is gone.
        Bullets(5, typeof(NightCityBullet));
        var city = Parent<NightCity>(2);
        Run(0.5f);
        Assert.InRange(Active().Length, 20, 36);
        Assert.All(Active(), b => Assert.True(((Vector2)b.transform.position).magnitude <= 2));
        Run(0.95f);
        Assert.All(Active(), b => Assert.True(((Vector2)b.transform.position).magnitude < 1));
        Run(0.2f);
        Assert.Empty(Active());
        Assert.True(city == null);
    }

    [Fact]
    public void OrbitalBulletsCircleHeroAndFlyOffWhenItStops()
    {
        Bullets(2);
        // The hero is tagged Player and given a velocity. While it moves, four bullets hold four
        // distinct positions 1.5 units from it.
        var hero = Make("Player", typeof(Rigidbody2D));
        hero.tag = "Player";
        hero.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 0);
        var orbit = Parent<OrbitalParent>(4);
        Run(0.5f);
        var bullets = Active();
        Assert.Equal(4, bullets.Select(b => b.transform.position.ToString()).Distinct().Count());
        Assert.All(bullets, b => Assert.Equal(1.5f, Vector2.Distance(b.transform.position, hero.transform.position), 2));
        // Once the hero stops, each bullet is unparented and sent off at speed 15, and the orbit
        // parent destroys itself.
        hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Run(0.05f);
        Assert.All(bullets, b => Assert.Equal((null, 15f), (b.transform.parent, b.speed)));
        Assert.True(orbit == null);
    }

    [Fact]
    public void StrobeDamagesByDistanceBand()
    {
        Save(); Audio();
        // The foes stand 1.5, 4 and 8 units away and take 10, 8 and 0 damage, so damage falls off
        // in bands by distance.
        var foes = new[] { Foe(1.5f, 0), Foe(0, 4), Foe(8, 0) };
        Parent<Strobe>(1);
        Run(0.02f);
        Assert.Equal(new[] { 90, 92, 100 }, foes.Select(f => f.CurrentHp));
    }

    [Fact]
    public void RangeBombTravelsThenExplodesOnWhatIsInRange()
    {
        // The prefab's collider starts disabled with radius 2. After 1.1 seconds the bomb must lie
        // within 3.01 of its start, matching the upper end of RandomRange. The foe at x 1 must be
        // hurt and the foe at x -9 untouched.
        var prefab = Bullets(1, typeof(ParticleSystem), typeof(RangeBomb));
        SaveData.gameData.equipingASkills[0] = new ActiveSkillItemData(1, 9, 3, 1);
        prefab.GetComponent<CircleCollider2D>().radius = 2;
        prefab.GetComponent<CircleCollider2D>().enabled = false;
        prefab.GetComponent<RangeBomb>().RandomRange = new Vector2(2, 3);
        Make("Timing", typeof(SpriteRenderer)).transform.SetParent(prefab.transform);
        Make("Ring", typeof(SpriteRenderer)).transform.SetParent(prefab.transform);
        var near = Foe(1, 0);
        var far = Foe(-9, 0);
        var bomb = pp.ReturnObj(new Vector3(1, 0, 0), Quaternion.identity);
        Run(1.1f);
        Assert.InRange((bomb.transform.position - new Vector3(1, 0, 0)).magnitude, 0, 3.01f);
        Assert.True(bomb.activeSelf && near.CurrentHp < 100);
        Assert.Equal(100, far.CurrentHp);
        Run(1f);
        Assert.False(bomb.activeSelf);
    }

    [Fact]
    public void MissileTurnsToNearestEnemyAheadAndTrailFollowsAndGoes()
    {
        // The nearer foe, 1.44 units away at (-0.8, -1.2), is behind the missile's starting up
        // direction, so the missile turns toward (4, 4), 5.66 units away. That is a clockwise
        // turn, ending between 270 and 355 degrees.
        var prefab = Bullets(3, typeof(MissileMove));
        Set(prefab.GetComponent<MissileMove>(), "MissileTrail", Prefab("Trail", typeof(MissileTrail)));
        Foe(4, 4);
        Foe(-0.8f, -1.2f);
        var missile = pp.ReturnObj(Vector3.zero, Quaternion.identity);
        Run(0.3f);
        Assert.InRange(missile.transform.eulerAngles.z, 270, 355);
        // The trail starts on the missile. Four seconds later the missile is pooled and the trail
        // destroyed.
        var trail = Object.FindObjectOfType<MissileTrail>();
        Assert.Equal(missile.transform.position, trail.transform.position);
        Run(4f);
        Assert.False(missile.activeSelf);
        Assert.True(trail == null);
    }
}
