using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : Host
{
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
    readonly Material mat = new Material((Shader)null);
    readonly AudioClip[] clips = Enumerable.Range(0, 6).Select(i => AudioClip.Create("c" + i, 1, 1, 1, false)).ToArray();
    readonly Color[] colors = Enumerable.Range(0, 5).Select(i => new Color(i / 4f, 0, 0, 1)).ToArray();

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>The hero as the stage scene holds it, with the audio manager and the HP bar.</summary>
    void Hero(PassiveSkillItemData passive = null, int stage = 1)
    {
        Save();
        SaveData.gameData.equipingPSkill = passive ?? SaveData.gameData.equipingPSkill;
        StageSetter.StageNumber = stage;
        StageManager.timeScale = 1;
        var audio = new GameObject("Audio");
        audio.SetActive(false);
        se = audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioLowPassFilter>();
        Set(Set(Set(audio.AddComponent<AudioManager>(), "SE", se), "BGM_intro", se), "BGM_loop", se);
        audio.SetActive(true);

        root = new GameObject("Hero") { tag = "Player" };
        root.SetActive(false);
        anim = root.AddComponent<Animator>();
        rb = root.AddComponent<Rigidbody2D>();
        root.AddComponent<CircleCollider2D>();
        root.AddComponent<SpriteRenderer>();
        Set(root.AddComponent<DirectionSprite>(), "sprites", Enumerable.Range(0, 9).Select(i => new DirectionSprites { sprites = new List<Sprite>(new Sprite[6]) }).ToArray());
        pt = root.AddComponent<PlayerTime>();
        var move = Child("Move", root);
        pm = move.AddComponent<PlayerMove>();
        move.AddComponent<AngleCorrector>();
        var ca = Set(Set(Set(move.AddComponent<ChargeAttack>(), "mat", mat), "chargeColors", colors), "clip", clips[1]);
        tr = move.AddComponent<TrailRenderer>();
        var sword = Child("Sword", move);
        blade = sword.AddComponent<BoxCollider2D>();
        blade.enabled = false;
        Set(Set(Set(sword.AddComponent<Sword>(), "CA", ca), "PM", pm), "animator", anim);
        var parry = Child("Parry", move);
        parry.AddComponent<SpriteRenderer>();
        pc = Set(parry.AddComponent<ParryCircle>(), "clip", clips[2]);
        Set(Set(Set(Set(Set(Set(pm, "BC2", blade), "TR", tr), "rb2", rb), "PC", pc), "SwordObj", sword), "animator", anim);
        Set(Set(pm, "chargeTrailColor", colors), "clip", clips[0]);
        bar = Child("Bar", new GameObject("Frame")).AddComponent<Image>();
        navi = new GameObject("Navi");
        navi.SetActive(false);
        var loop = new UnityEvent();
        loop.AddListener(pm.UpdateMathod);
        loop.AddListener(pc.UpdateMethod);
        Set(Set(Set(Set(pt, "hpBar", bar), "_animator", anim), "CameraAnim", Add<Animator>("Camera")), "WarpNavi", navi);
        Set(Set(Set(Set(pt, "clip_damaged", clips[3]), "clip_alert", clips[4]), "clip_avoid", clips[5]), "UpdateMethod", loop);
        root.SetActive(true);

        var manager = new GameObject("EM");
        manager.SetActive(false);
        em = Set(Set(Set(manager.AddComponent<EnemyManager>(), "SkillItem", Prefab("Item", typeof(CatchPlayer))), "player", pt), "clips", clips);
        manager.SetActive(true);
        var coins = Add<CoinPool>();
        coins.enabled = false;
        coins.gameObject.tag = "CoinPool";
        pm.OnStageStart();
        Run(0.6f);
    }

    /// <summary>A bat on layer 8, at rest, that the sword can hit.</summary>
    Enemy Foe(Vector3 at, bool canKnockBack = true)
    {
        var go = new GameObject("Bat") { layer = 8 };
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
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
        Engine.SetPointer(true, Vector2.zero);
        Run(seconds);
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
    }

    [Fact]
    public void HoldSpinsSlowsAndChargesThenReleaseDashesPausesAndStops()
    {
        Hero();
        root.transform.position = new Vector3(3, 2);
        pm.OnStageStart();
        Assert.Equal(Vector3.zero, root.transform.position);
        Run(0.4f);
        Assert.Equal(0, pm.transform.eulerAngles.z);
        Run(0.2f);
        float turned = pm.transform.eulerAngles.z;
        Run(0.25f);
        Assert.InRange(pm.transform.eulerAngles.z - turned, 89.5f, 90.5f);

        Engine.SetPointer(true, Vector2.zero);
        Run(6.5f);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(3, se.Played.Count(c => c == clips[1]));
        Assert.Equal(new Vector4(0.75f, 0, 0, 1), mat.GetVector("_Circle2"));
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
        Assert.Equal(2, pm.motionState);
        Assert.True(Vector2.Distance((Vector2)pm.transform.up * 3, rb.velocity) < 0.01f);
        Assert.Equal(colors[4], tr.startColor);
        Assert.Equal(colors[3], tr.endColor);
        Assert.Contains(clips[0], se.Played);

        var dash = rb.velocity;
        pm.ChangeCanMove(false);
        Run(0.2f);
        var held = root.transform.position;
        Run(0.2f);
        Assert.Equal(held, root.transform.position);
        pm.ChangeCanMove(true);
        Run(F);
        Assert.Equal(dash, rb.velocity);

        Press(F);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(0, pm.motionState);
    }

    [Fact]
    public void DashTurnsTowardAnEnemyWithinFiveDegreesOnly()
    {
        Hero();
        pm.RotateSpeed = 0;
        pm.OnStageStart();
        Run(0.6f);
        var far = Make("Far", typeof(BoxCollider2D));
        far.layer = 8;
        far.transform.position = new Vector3(Mathf.Cos(100 * Mathf.Deg2Rad), Mathf.Sin(100 * Mathf.Deg2Rad)) * 4;
        far.transform.localScale = Vector3.one * 0.1f;
        Press(F);
        Assert.True(Vector2.Distance(new Vector2(0, 3), rb.velocity) < 0.01f);

        Press(F);
        pm.OnStageStart();
        Run(0.6f);
        Object.Instantiate(far, new Vector3(Mathf.Cos(95 * Mathf.Deg2Rad), Mathf.Sin(95 * Mathf.Deg2Rad)) * 4, Quaternion.identity);
        Press(F);
        Assert.InRange(pm.transform.eulerAngles.z, 4.9f, 5.1f);
        Assert.True(Vector2.Distance((Vector2)pm.transform.up * 3, rb.velocity) < 0.01f);
    }

    [Fact]
    public void ChargedDashIntoAnEnemyDealsChargedDamageAndKnocksItBack()
    {
        Hero(new PassiveSkillItemData(3, 0, new PSIData(0, 2)));
        Engine.SetPointer(true, Vector2.zero);
        Run(6.5f);
        Engine.SetPointer(false, Vector2.zero);
        Run(F);
        Vector3 ahead = root.transform.position + pm.transform.up * 1.5f;
        var enemy = Foe(ahead);
        for (int i = 0; i < 60 && enemy.CurrentHp == 100; i++)
        {
            Run(F);
        }

        Assert.Equal(100 - (5 * 2 + 3), enemy.CurrentHp);
        Assert.True(anim.GetBool("Attack"));
        Assert.Contains(clips[0], se.Played);
        // Knock level 2 (mag 25) at charge 3: (1 + 0.6) * 1.25 = 2, pushing it 5 × (2t - t²/2) away.
        var start = enemy.transform.position;
        Run(0.5f);
        Assert.InRange((start - enemy.transform.position).magnitude, 4.1f, 4.6f);
    }

    [Fact]
    public void SwordPassesThroughWhilePenetrationIsLeftRecoilsOffTheUnmovableAndOnlyPlaysOnAFlag()
    {
        Hero();
        Run(1);
        var passed = Foe(new Vector3(0, 0.5f));
        pm.penetratableEnemyNum = 1;
        blade.enabled = true;
        Run(F);
        Assert.Equal(95, passed.CurrentHp);
        Assert.Equal(0, pm.penetratableEnemyNum);
        Assert.False(anim.GetBool("Attack"));

        var wall = Foe(new Vector3(0, 0.6f), false);
        Run(F);
        Assert.Equal(95, wall.CurrentHp);
        Assert.True(anim.GetBool("Attack"));
        Assert.True(rb.velocity.y < -9);

        anim.ResetTrigger("Attack");
        var flag = Make("Flag", typeof(BoxCollider2D));
        flag.layer = 8;
        flag.tag = "Flag";
        Run(F);
        Assert.True(anim.GetBool("Attack"));
    }

    [Fact]
    public void ChargedDashParriesNearEnemyBulletsThenCoolsDown()
    {
        Hero(new PassiveSkillItemData(0, 0, new PSIData(2, 1)));
        pm.RotateSpeed = 720;
        Press(1.2f);
        Assert.Equal(1, pm.ReturnChargeLevel());
        Assert.DoesNotContain(clips[2], se.Played);

        Press(F);
        pm.OnStageStart();
        Run(0.6f);
        var bullet = Make("Bullet", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BulletMove));
        bullet.transform.position = new Vector3(1.2f, 0);
        Press(1.2f);
        Assert.False(bullet.activeSelf);
        Assert.Contains(clips[2], se.Played);
        var circle = pc.GetComponent<SpriteRenderer>();
        Run(0.25f);
        Assert.InRange(circle.color.a, 0.4f, 0.6f);
        Run(0.3f);
        Assert.Equal(0, circle.color.a);

        bullet.SetActive(true);
        Press(F);
        pm.OnStageStart();
        Run(0.6f);
        Press(1.2f);
        Assert.True(bullet.activeSelf);
    }

    [Fact]
    public void EquippedPassivesSetParrySwordPenetrationDodgeAndMags()
    {
        var both = new PassiveSkillItemData(0, 0, new PSIData(2, 2));
        both.datas[1] = new PSIData(3, 1);
        Hero(both);
        Assert.Equal(1.5f, pc.radius, 3);
        Assert.Equal(1.5f, pc.transform.localScale.x, 3);
        Assert.Equal(0.92f, blade.transform.localScale.x, 3);

        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(1, 2));
        SaveData.gameData.equipingPSkill.datas[1] = new PSIData(4, 3);
        pm.UpdateMags();
        Assert.Equal(2, PlayerMove.Mags["Pnt"]);
        Assert.Equal(0.3f, PlayerMove.Mags["Avd"], 3);
        Assert.Equal(0, pc.radius);
        Assert.Equal(0.46f, blade.transform.localScale.x, 3);

        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(5, 2));
        pm.UpdateMags();
        Assert.Equal(1.25f, PlayerMove.Mags["Fire"], 3);
        Assert.Equal(0, PlayerMove.Mags["Avd"]);
        SaveData.gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(11, 0));
        pm.UpdateMags();
        Assert.Equal(1, PlayerMove.Mags["Fire"]);
    }

    [Fact]
    public void HpDrainsByTheStageRateWhileMovingShrinksTheFrameAndAlertsOnce()
    {
        Hero(stage: 2);
        Assert.Equal(0.75f, bar.transform.parent.localScale.x, 3);
        float before = bar.fillAmount;
        Run(1);
        Assert.Equal(1.2f / 60, before - bar.fillAmount, 3);
        pm.ChangeCanMove(false);
        before = bar.fillAmount;
        Run(1);
        Assert.Equal(before, bar.fillAmount);
        pm.ChangeCanMove(true);

        Run(32.5f);
        Assert.DoesNotContain(clips[4], se.Played);
        Run(1);
        Run(2);
        Assert.Single(se.Played, c => c == clips[4]);
    }

    [Fact]
    public void DamageLessDefenseUnlessDodgedOrStoppedRefillsOnClearAndEndsAtZero()
    {
        Hero(new PassiveSkillItemData(0, 3, new PSIData(11, 0)));
        float before = bar.fillAmount;
        pt.Damage(20);
        pt.Damage(2);
        Run(F);
        Assert.Equal(before - (18 + F) / 60, bar.fillAmount, 4);
        Assert.True(GameObject.Find("Camera").GetComponent<Animator>().GetBool("Damaged"));
        Assert.Contains(clips[3], se.Played);

        StageManager.timeScale = 0;
        pt.Damage(10);
        StageManager.timeScale = 1;
        PlayerMove.Mags["Avd"] = 1;
        pt.Damage(10);
        PlayerMove.Mags["Avd"] = 0;
        before = bar.fillAmount;
        Run(F);
        Assert.Equal(before - F / 60, bar.fillAmount, 4);
        Assert.True(anim.GetBool("Avoid"));
        Assert.Contains(clips[5], se.Played);

        pt.OnDestroyedAll();
        Run(F);
        Assert.Equal(before + 0.15f - 2 * F / 60, bar.fillAmount, 4);
        Assert.True(navi.activeSelf);

        pt.Damage(100);
        Run(F);
        Assert.Equal(0, bar.fillAmount);
        Assert.Equal(0, StageManager.timeScale);
        Assert.False(pm.canMove);
        Assert.False(root.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(-0.5f, AudioManager.Instance.Fadespeed);
    }

    [Fact]
    public void CameraFollowsAboveTheHeroAtMostEightUnitsASecond()
    {
        Hero();
        var cam = Add<BattleCamera>("Camera");
        cam.OnStageStart();
        Assert.Equal(new Vector3(0, -1.3f, -10), cam.transform.position);
        root.transform.position = new Vector3(6, 0);
        Run(0.25f);
        Assert.InRange(cam.transform.position.x, 1, 2.01f);
        Run(3);
        Assert.True((new Vector3(6, -1.3f, -10) - cam.transform.position).magnitude < 0.01f);
    }

    [Fact]
    public void WipeOpensTintsWhileChargingAndClosesIntoTheNamedScene()
    {
        Hero();
        var wipe = new Material((Shader)null);
        wipe.SetFloat("_CircleSize", 0.5f);
        var sme = Set(Add<SceneMoveEffect>("Main Camera"), "mat", wipe);
        Run(F);
        Assert.True(wipe.GetFloat("_CircleSize") < 0.1f);
        Run(0.7f);
        Assert.Equal(1, wipe.GetFloat("_CircleSize"));

        Engine.SetPointer(true, Vector2.zero);
        Run(0.5f);
        Assert.True(wipe.GetFloat("_SlowCircle") > 1);
        Assert.Equal(Mathf.Clamp01(0.8f - Time.timeScale) * 20, wipe.GetFloat("_SlowCircle"), 4);
        Engine.SetPointer(false, Vector2.zero);
        Run(2 * F);
        Assert.Equal(0, wipe.GetFloat("_SlowCircle"));

        sme.EndStageEffect("Result");
        Run(0.7f);
        Assert.Equal(0, wipe.GetFloat("_CircleSize"));
        Assert.Empty(Engine.LoadedScenes);
        Run(0.5f);
        Assert.Equal(new[] { "Result" }, Engine.LoadedScenes);
    }

    [Fact]
    public void UpperBarrierTracksTheHeroOnlyOnItsSide()
    {
        Hero();
        var barrier = Make("Barrier", typeof(SpriteRenderer));
        Set(barrier.GetComponent<SpriteRenderer>(), "m_Material", new Material((Shader)null));
        Set(barrier.AddComponent<BarrierEffect>(), "isUpper", true);
        root.transform.position = new Vector3(-8.76623f, 2);
        Run(F);
        var material = barrier.GetComponent<SpriteRenderer>().material;
        Assert.Equal(0.23f, material.GetVector("_PlayerPosi").x, 3);
        Assert.Equal(0.5f, material.GetVector("_PlayerPosi").y, 3);
        root.transform.position = new Vector3(0, -2);
        Run(F);
        Assert.Equal(0.5f, material.GetVector("_PlayerPosi").y, 3);
    }

    [Fact]
    public void AttackStateEndsTheDash()
    {
        Hero();
        Press(F);
        Assert.True(anim.GetBool("Move"));
        ScriptableObject.CreateInstance<Player_AttackBehav>().OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(0, pm.motionState);
        Assert.False(anim.GetBool("Move"));
        Assert.False(blade.enabled);
    }
}
