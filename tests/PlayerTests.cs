/*
 * Exercises the player in a simulated battle scene. Hero builds the whole rig: audio, the root
 * with PlayerTime and its hp bar, a Move child carrying PlayerMove, the charge attack, the sword
 * and the parry circle, plus an EnemyManager. Restart then calls OnStageStart and waits out the
 * start. Input goes through Engine.SetPointer, and Press holds the pointer for a set time and then
 * releases it to launch a dash. The fields keep the rig's parts so tests can read velocity,
 * angles, bar fill, played clips and animator flags. Foe places a stationary 100-hp enemy on layer
 * 8.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : Host
{
    /// <summary>
    /// One engine frame; tests step by F when exactly one update should run.
    /// </summary>
    const float F = Engine.FrameTime;
    GameObject root;
    PlayerMove pm;
    PlayerTime pt;
    Rigidbody2D rb;
    TrailRenderer tr;
    ParryCircle pc;
    Animator anim;
    Image bar;
    AudioSource se;
    BoxCollider2D blade;
    GameObject navi;
    EnemyManager em;
    Material mat = new Material((Shader)null);
    /// <summary>
    /// Clip roles as wired in Hero: 0 PlayerMove, 1 charge, 2 parry, 3 damaged, 4 alert, 5 avoid.
    /// </summary>
    AudioClip[] clips = Enumerable.Range(0, 6).Select(i => AudioClip.Create("c" + i, 1, 1, 1, false)).ToArray();
    /// <summary>
    /// Five colors from black to full red; the charge trail reaches colors[4] at full charge.
    /// </summary>
    Color[] colors = Enumerable.Range(0, 5).Select(i => new Color(i / 4f, 0, 0, 1)).ToArray();

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Off(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The pairs must alternate field name and value.
    /// </summary>
    static T Fill<T>(T target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Set(target, (string)pairs[i], pairs[i + 1]);
        }
        return target;
    }

    void Hero(PassiveSkillItemData passive = null, int stage = 1)
    {
        Save();
        // A null passive keeps whatever passive the fresh save already has equipped.
        SaveData.gameData.equipingPSkill = passive ?? SaveData.gameData.equipingPSkill;
        StageSetter.StageNumber = stage;
        StageManager.timeScale = 1;
        // Audio is built inactive and woken once its sources are set. All three sources are the
        // same se, so every clip played lands in se.Played.
        var audio = Off("Audio");
        se = audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioLowPassFilter>();
        Fill(audio.AddComponent<AudioManager>(), "SE", se, "BGM_intro", se, "BGM_loop", se);
        audio.SetActive(true);

        // The root stays inactive while it is wired and is woken only after every field has been
        // set.
        root = Off("Hero");
        root.tag = "Player";
        anim = root.AddComponent<Animator>();
        rb = root.AddComponent<Rigidbody2D>();
        root.AddComponent<CircleCollider2D>();
        root.AddComponent<SpriteRenderer>();
        // Nine directions with six empty sprite slots each.
        Set(root.AddComponent<DirectionSprite>(), "sprites", Enumerable.Range(0, 9).Select(i => new DirectionSprites { sprites = new List<Sprite>(new Sprite[6]) }).ToArray());
        pt = root.AddComponent<PlayerTime>();
        var move = Child("Move", root);
        pm = move.AddComponent<PlayerMove>();
        move.AddComponent<AngleCorrector>();
        var ca = Fill(move.AddComponent<ChargeAttack>(), "mat", mat, "chargeColors", colors, "clip", clips[1]);
        var sword = Child("Sword", move);
        blade = sword.AddComponent<BoxCollider2D>();
        blade.enabled = false;
        Fill(sword.AddComponent<Sword>(), "CA", ca, "PM", pm, "animator", anim);
        var parry = Child("Parry", move);
        parry.AddComponent<SpriteRenderer>();
        pc = Set(parry.AddComponent<ParryCircle>(), "clip", clips[2]);
        tr = move.AddComponent<TrailRenderer>();
        Fill(pm, "BC2", blade, "TR", tr, "rb2", rb, "PC", pc, "SwordObj", sword, "animator", anim, "chargeTrailColor", colors, "clip", clips[0]);
        bar = Child("Bar", new GameObject("Frame")).AddComponent<Image>();
        navi = Off("Navi");
        // PlayerTime's UpdateMethod event is handed the move and parry updates, as the scene wires
        // them.
        var loop = new UnityEvent();
        loop.AddListener(pm.UpdateMathod);
        loop.AddListener(pc.UpdateMethod);
        Fill(pt, "hpBar", bar, "_animator", anim, "CameraAnim", Add<Animator>("Camera"), "WarpNavi", navi, "UpdateMethod", loop,
            "clip_damaged", clips[3], "clip_alert", clips[4], "clip_avoid", clips[5]);
        root.SetActive(true);

        var manager = Off("EM");
        // The item prefab sits under an inactive holder, so only the clones EnemyManager makes
        // will run.
        em = Fill(manager.AddComponent<EnemyManager>(), "SkillItem", Prefab("Item", typeof(CatchPlayer)), "player", pt, "clips", clips);
        manager.SetActive(true);
        var coins = Add<CoinPool>();
        // The coin pool is tagged CoinPool and its component is disabled.
        coins.enabled = false;
        coins.gameObject.tag = "CoinPool";
        Restart();
    }

    void Restart()
    {
        // Each start is followed by 0.6 s, which covers the 0.5 s start delay noted in the first
        // test.
        pm.OnStageStart();
        Run(0.6f);
    }

    Enemy Foe(Vector3 at, bool canKnockBack = true)
    {
        var go = Off("Bat");
        go.layer = 8;
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
        // Bat is disabled so the foe stays where it was placed.
        go.AddComponent<Bat>().enabled = false;
        go.AddComponent<NormalEnemyAttack>();
        var enemy = go.AddComponent<Enemy>();
        enemy.EE = em;
        enemy.CurrentHp = 100;
        enemy.canKnockBack = canKnockBack;
        go.SetActive(true);
        return enemy;
    }

    void Press(float seconds)
    {
        // The pointer is held at the origin; the two extra frames after release let the release be
        // read and the dash begin.
        Engine.SetPointer(true, Vector2.zero);
        Run(seconds);
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
    }

    [Fact]
    public void SpinChargeDashPauseAndStop()
    {
        Hero();
        root.transform.position = new Vector3(3, 2);
        Restart();
        Assert.Equal(Vector3.zero, root.transform.position);
        // 0.5 s of the 0.6 s waits out the start delay.
        Assert.InRange(pm.transform.eulerAngles.z, 28, 40);
        float turned = pm.transform.eulerAngles.z;
        // A quarter second turns the Move child by 90 degrees, which is a spin of 360 degrees per
        // second.
        Run(0.25f);
        Assert.InRange(pm.transform.eulerAngles.z - turned, 89.5f, 90.5f);

        Engine.SetPointer(true, Vector2.zero);
        // Holding for 8 s reaches full charge: time slows to 0.5, the charge clip has played three
        // times and the charge circle reaches 0.75.
        Run(8);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(3, se.Played.Count(c => c == clips[1]));
        Assert.Equal(new Vector4(0.75f, 0, 0, 1), mat.GetVector("_Circle2"));
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
        // On release the dash goes along the Move child's facing at speed 3, and the trail turns
        // to the reddest color.
        Assert.True(Vector2.Distance((Vector2)pm.transform.up * 3, rb.velocity) < 0.01f);
        Assert.Equal(colors[4], tr.startColor);

        var dash = rb.velocity;
        // ChangeCanMove(false) stops the hero, and true restores exactly the dash velocity it had.
        pm.ChangeCanMove(false);
        Run(0.2f);
        Assert.Equal(Vector2.zero, rb.velocity);
        pm.ChangeCanMove(true);
        Run(F);
        Assert.Equal(dash, rb.velocity);

        // A tap during a dash stops it.
        Press(F);
        Assert.Equal(Vector2.zero, rb.velocity);
    }

    [Fact]
    public void DashAimsAtEnemyWithinFiveDegrees()
    {
        Hero();
        // With rotation off, the hero faces straight up.
        pm.RotateSpeed = 0;
        Restart();
        var far = Make("Far", typeof(BoxCollider2D));
        far.layer = 8;
        // This target is about 9.9 degrees off the up axis (atan(0.7 / 4)), outside the
        // five-degree limit, so the dash keeps going straight at (0, 3).
        far.transform.position = new Vector3(-0.7f, 4);
        far.transform.localScale = Vector3.one * 0.1f;
        Press(F);
        Assert.True(Vector2.Distance(new Vector2(0, 3), rb.velocity) < 0.01f);

        Restart();
        // A clone at x = -0.35 is about 5.0 degrees off (atan(0.35 / 4)), inside the limit, so the
        // hero turns to about 5 degrees and dashes that way.
        Object.Instantiate(far, new Vector3(-0.35f, 4), Quaternion.identity);
        Press(F);
        Assert.InRange(pm.transform.eulerAngles.z, 4.9f, 5.1f);
        Assert.True(Vector2.Distance((Vector2)pm.transform.up * 3, rb.velocity) < 0.01f);
    }

    [Fact]
    public void ChargedSwordHitDamagesAndKnocksBack()
    {
        Hero(new PassiveSkillItemData(3, 0, new PSIData(0, 2)));
        // A 6.5 s press charges fully and releases the dash toward the foe placed 1.5 ahead.
        Press(6.5f);
        var enemy = Foe(root.transform.position + pm.transform.up * 1.5f);
        // Frames are stepped until the first hit lands, giving up after 60.
        for (int i = 0; i < 60 && enemy.CurrentHp == 100; i++)
        {
            Run(F);
        }

        // The expected hit is 5 × 2 + 3 = 13, leaving 87.
        Assert.Equal(100 - (5 * 2 + 3), enemy.CurrentHp);
        Assert.True(anim.GetBool("Attack"));
        // Knock (1 + 0.6) * 1.25 = 2 pushes it 5 × (2t - t²/2) away.
        var start = enemy.transform.position;
        Run(0.5f);
        Assert.InRange((start - enemy.transform.position).magnitude, 4.1f, 4.6f);
    }

    [Fact]
    public void SwordPenetratesRecoilsAndSparesFlags()
    {
        Hero();
        Run(1);
        var passed = Foe(new Vector3(0, 0.5f));
        // One penetration lets the blade pass this foe: it takes 5, the count drops to 0 and no
        // recoil attack fires.
        pm.penetratableEnemyNum = 1;
        blade.enabled = true;
        Run(F);
        Assert.Equal(95, passed.CurrentHp);
        Assert.Equal(0, pm.penetratableEnemyNum);
        Assert.False(anim.GetBool("Attack"));

        // A foe that cannot be knocked back also takes 5, but it stops the blade: the attack
        // triggers and the hero recoils downward faster than 9.
        var wall = Foe(new Vector3(0, 0.6f), false);
        Run(F);
        Assert.Equal(95, wall.CurrentHp);
        Assert.True(anim.GetBool("Attack"));
        Assert.True(rb.velocity.y < -9);

        anim.ResetTrigger("Attack");
        // An object tagged Flag on layer 8 triggers the attack too.
        var flag = Make("Flag", typeof(BoxCollider2D));
        flag.layer = 8;
        flag.tag = "Flag";
        Run(F);
        Assert.True(anim.GetBool("Attack"));

        anim.ResetTrigger("Attack");
        Object.Destroy(flag);
        // A foe tagged Boss triggers the attack even with a penetration left, and the count stays
        // at 1.
        pm.penetratableEnemyNum = 1;
        Foe(blade.transform.position).tag = "Boss";
        Run(F);
        Assert.True(anim.GetBool("Attack"));
        Assert.Equal(1, pm.penetratableEnemyNum);
    }

    [Fact]
    public void ChargedDashParriesBulletsThenCoolsDown()
    {
        Hero(new PassiveSkillItemData(0, 0, new PSIData(2, 1)));
        pm.RotateSpeed = 720;
        // With no bullet near, the charged dash plays no parry clip.
        Press(1.2f);
        Assert.DoesNotContain(clips[2], se.Played);

        Restart();
        var bullet = Make("Bullet", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BulletMove));
        // A bullet 1.2 away is parried by the charged dash: it is deactivated and the parry clip
        // plays.
        bullet.transform.position = new Vector3(1.2f, 0);
        Press(1.2f);
        Assert.False(bullet.activeSelf);
        Assert.Contains(clips[2], se.Played);
        // By 0.55 s after the parry, the circle's sprite has faded to alpha 0.
        Run(0.55f);
        Assert.Equal(0, pc.GetComponent<SpriteRenderer>().color.a);

        // The same bullet reactivated and dashed at right away is not parried, which shows the
        // cooldown.
        bullet.SetActive(true);
        Restart();
        Press(1.2f);
        Assert.True(bullet.activeSelf);
    }

    [Fact]
    public void PassivesSetParrySwordAndMags()
    {
        var both = new PassiveSkillItemData(0, 0, new PSIData(2, 2));
        // Slot 1 gets its own PSIData; with both slots set, the parry radius and scale become 1.5
        // and the blade width 0.92.
        both.datas[1] = new PSIData(3, 1);
        Hero(both);
        Assert.Equal(1.5f, pc.radius, 3);
        Assert.Equal(1.5f, pc.transform.localScale.x, 3);
        Assert.Equal(0.92f, blade.transform.localScale.x, 3);

        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(1, 2));
        SaveData.gameData.equipingPSkill.datas[1] = new PSIData(4, 3);
        // UpdateMags reads the equipped passive again: PSIData(1, 2) and (4, 3) give Pnt 2 and Avd
        // 0.3.
        pm.UpdateMags();
        Assert.Equal(2, PlayerMove.Mags["Pnt"]);
        Assert.Equal(0.3f, PlayerMove.Mags["Avd"], 3);

        // Equipping PSIData(11, 0) brings Pnt back to 0, so mags from earlier passives do not
        // linger.
        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(11, 0));
        pm.UpdateMags();
        Assert.Equal(0, PlayerMove.Mags["Pnt"]);
    }

    [Fact]
    public void HpDrainsShrinksFrameAndAlertsOnce()
    {
        // Stage 2 scales the hp frame to 0.75 and drains 1.2 of the 60-unit bar per second.
        Hero(stage: 2);
        Assert.Equal(0.75f, bar.transform.parent.localScale.x, 3);
        float before = bar.fillAmount;
        Run(1);
        Assert.Equal(1.2f / 60, before - bar.fillAmount, 3);
        // Draining pauses while the hero cannot move.
        pm.ChangeCanMove(false);
        before = bar.fillAmount;
        Run(1);
        Assert.Equal(before, bar.fillAmount);
        pm.ChangeCanMove(true);

        // The alert clip plays only once within the next 35.5 s of draining, and not at all in the
        // first 32.5 s.
        Run(32.5f);
        Assert.DoesNotContain(clips[4], se.Played);
        Run(3);
        Assert.Single(se.Played, c => c == clips[4]);
    }

    [Fact]
    public void DamageDodgeRefillAndGameOver()
    {
        Hero(new PassiveSkillItemData(0, 3, new PSIData(11, 0)));
        float before = bar.fillAmount;
        // The two hits, plus one frame of drain, take 18 units off the 60-unit bar.
        pt.Damage(20);
        pt.Damage(2);
        Run(F);
        Assert.Equal(before - (18 + F) / 60, bar.fillAmount, 4);
        Assert.Contains(clips[3], se.Played);

        // A hit while StageManager.timeScale is 0 is ignored, and with the Avd mag at 1 the next
        // hit is dodged, raising the Avoid flag.
        StageManager.timeScale = 0;
        pt.Damage(10);
        StageManager.timeScale = 1;
        PlayerMove.Mags["Avd"] = 1;
        pt.Damage(10);
        PlayerMove.Mags["Avd"] = 0;
        before = bar.fillAmount;
        // Destroying all enemies refills 0.15 of the bar, less one frame of drain, and shows the
        // warp navi.
        pt.OnDestroyedAll();
        Run(F);
        Assert.Equal(before + 0.15f - F / 60, bar.fillAmount, 4);
        Assert.True(anim.GetBool("Avoid"));
        Assert.True(navi.activeSelf);
        // A 48 hit still leaves the hero able to move.
        pt.Damage(48);
        Run(F);
        Assert.True(pm.canMove);

        // A 100 hit empties the bar, and the game-over path stops stage time and movement and
        // fades the music at -0.5.
        pt.Damage(100);
        Run(F);
        Assert.Equal(0, bar.fillAmount);
        Assert.Equal(0, StageManager.timeScale);
        Assert.False(pm.canMove);
        Assert.Equal(-0.5f, AudioManager.Instance.Fadespeed);
    }

    [Fact]
    public void CameraAndBarrierFollowTheHero()
    {
        Hero();
        var cam = Add<BattleCamera>("Camera");
        // At stage start the camera sits 1.3 below the hero at z -10.
        cam.OnStageStart();
        Assert.Equal(new Vector3(0, -1.3f, -10), cam.transform.position);
        var barrier = Make("Barrier", typeof(SpriteRenderer));
        Set(barrier.GetComponent<SpriteRenderer>(), "m_Material", new Material((Shader)null));
        Set(barrier.AddComponent<BarrierEffect>(), "isUpper", true);
        // With the hero far to the left, within a quarter second the camera's x lands between -2
        // and -1 and the barrier's _PlayerPosi.x reads 0.23.
        root.transform.position = new Vector3(-8.76623f, 2);
        Run(0.25f);
        Assert.InRange(cam.transform.position.x, -2.01f, -1);
        var material = barrier.GetComponent<SpriteRenderer>().material;
        Assert.Equal(0.23f, material.GetVector("_PlayerPosi").x, 3);
        root.transform.position = new Vector3(0, -2);
        // After 3 s the camera settles 1.3 below the hero's new y of -2, while the barrier still
        // reads 0.23.
        Run(3);
        Assert.True((new Vector3(0, -3.3f, -10) - cam.transform.position).magnitude < 0.01f);
        Assert.Equal(0.23f, material.GetVector("_PlayerPosi").x, 3);
    }

    [Fact]
    public void WipeAndSlowTint()
    {
        Hero();
        var wipe = new Material((Shader)null);
        var sme = Set(Add<SceneMoveEffect>("Main Camera"), "mat", wipe);
        // At stage start SceneMoveEffect opens the wipe to _CircleSize 1.
        Run(0.7f);
        Assert.Equal(1, wipe.GetFloat("_CircleSize"));

        Engine.SetPointer(true, Vector2.zero);
        Run(0.5f);
        // While slowed, _SlowCircle is 20 × (0.8 - timeScale), clamped to 0..1; it returns to 0
        // after release.
        Assert.Equal(Mathf.Clamp01(0.8f - Time.timeScale) * 20, wipe.GetFloat("_SlowCircle"), 4);
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
        Assert.Equal(0, wipe.GetFloat("_SlowCircle"));

        // EndStageEffect closes the wipe to 0 within 0.7 s and then loads the named scene.
        sme.EndStageEffect("Result");
        Run(0.7f);
        Assert.Equal(0, wipe.GetFloat("_CircleSize"));
        Run(0.5f);
        Assert.Equal(new[] { "Result" }, Engine.LoadedScenes);
    }

    [Fact]
    public void AttackStateEndsTheDash()
    {
        Hero();
        Press(F);
        // Entering the attack state stops the dash and switches the blade collider off.
        ScriptableObject.CreateInstance<Player_AttackBehav>().OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.False(blade.enabled);
    }
}
