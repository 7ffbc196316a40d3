/*
 * Plays out the end of a stage. Stage builds the hero, the main camera with its wipe material, and
 * an inactive result canvas under a camera tagged ResultCamera. That canvas holds ResultManager,
 * TipsSetter and one ResultCurrencyEffect fed by an EarnedCoinCountor. Tests end the run by
 * letting time run out or by calling EndGame, then step time and check that play stops, the wipe
 * closes, the result canvas opens, and coins count up into the save along with stage and tips
 * progress. A fresh save starts at 50 coins.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests : Host
{
    PlayerTime hero;
    PlayerMove body;
    Camera mainCamera;
    Material wipe;
    GameObject resultCanvas;
    ResultManager results;
    Text earned, penalty, total, tipsTitle;
    AudioManager am;
    DirectionSprites[] sprites;

    /// <summary>A stage scene at its end: the hero, the main camera with its wipe, and the result camera's canvas.</summary>
    void Stage(int earnedCoin)
    {
        Save();
        // Its sources are read back by index through Source.
        am = TitleSaveAudioTests.Audio();
        StageSetter.StageNumber = 1;
        // Floor 3 of stage 1; a time-out stores progress (1, 2), while a boss win moves on to (2,
        // 0).
        StageManager.FloorNumber = 3;
        StageManager.timeScale = 1;

        var result = new GameObject("ResultCamera") { tag = "ResultCamera" };
        resultCanvas = new GameObject("Canvas");
        resultCanvas.transform.SetParent(result.transform);
        // The canvas starts inactive, and the tests expect it to switch on only once the result is
        // shown.
        resultCanvas.SetActive(false);
        results = resultCanvas.AddComponent<ResultManager>();
        TipsSetter tips = resultCanvas.AddComponent<TipsSetter>();
        Set(tips, "titleBox", tipsTitle = Add<Text>());
        Set(tips, "textBox", Add<Text>());
        ResultCurrencyEffect rce = resultCanvas.AddComponent<ResultCurrencyEffect>();
        var ecc = Add<EarnedCoinCountor>();
        // The coins gathered in the run, before any penalty or bonus.
        ecc.earnedCoin = earnedCoin;
        Set(rce, "ECC", ecc);
        Set(rce, "earnedText", earned = Add<Text>());
        Set(rce, "penaltyText", penalty = Add<Text>());
        Set(rce, "totalText", total = Add<Text>());
        Set(rce, "clip", TitleSaveAudioTests.Clip("count"));
        Set(results, "tips", tips);
        Set(results, "RCEs", new[] { rce });

        var player = new GameObject("Player") { tag = "Player" };
        player.SetActive(false);
        hero = player.AddComponent<PlayerTime>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Animator>();
        player.AddComponent<CircleCollider2D>();
        sprites = new DirectionSprites[9];
        for (int i = 0; i < 9; i++)
        {
            sprites[i] = new DirectionSprites { sprites = new System.Collections.Generic.List<Sprite>() };
            for (int j = 0; j < 6; j++)
            {
                // Nine directions by six sprites; at the end the hero is expected to show
                // direction 8's frame 0 after a time-out and frame 5 after an escape.
                sprites[i].sprites.Add(new Sprite());
            }
        }
        Set(player.AddComponent<DirectionSprite>(), "sprites", sprites);
        var child = new GameObject("Body", typeof(Animator), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(ParryCircle));
        child.transform.SetParent(player.transform);
        body = child.AddComponent<PlayerMove>();
        Set(body, "animator", child.GetComponent<Animator>());
        Set(body, "BC2", child.GetComponent<BoxCollider2D>());
        Set(body, "rb2", child.GetComponent<Rigidbody2D>());
        Set(body, "PC", child.GetComponent<ParryCircle>());
        Set(body, "SwordObj", new GameObject("Sword"));
        var frame = new GameObject("HPFrame");
        var bar = new GameObject("HPBar").AddComponent<Image>();
        bar.transform.SetParent(frame.transform);
        Set(hero, "hpBar", bar);
        Set(hero, "_animator", child.GetComponent<Animator>());
        Set(hero, "CameraAnim", Add<Animator>());
        Set(hero, "RM", results);
        foreach (string clip in new[] { "clip_damaged", "clip_alert", "clip_avoid" })
        {
            Set(hero, clip, TitleSaveAudioTests.Clip(clip));
        }
        player.SetActive(true);

        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        // Built inactive so the wipe material is set before SceneMoveEffect wakes.
        cam.SetActive(false);
        mainCamera = cam.AddComponent<Camera>();
        Set(cam.AddComponent<SceneMoveEffect>(), "mat", wipe = new Material((Shader)null));
        cam.SetActive(true);
    }

    [Fact]
    public void RunningOutOfTimeStopsAllAndShowsTheResultWithAPenalty()
    {
        Stage(100);
        // Parameter[1] is the stat raised to 70 in the level-up test; set to 2, it makes time run
        // out within 2.2 s.
        SaveData.Parameter[1] = 2;
        Run(2.2f);
        Assert.False(body.canMove);
        Assert.Equal(0, StageManager.timeScale);
        Assert.False(hero.GetComponent<Animator>().enabled);
        Assert.Same(sprites[8].sprites[0], hero.GetComponent<SpriteRenderer>().sprite);
        Assert.True(am.Fadespeed < 0);

        // Within 3 more seconds the wipe closes and the main camera turns off; the result canvas
        // follows 1.2 s after that.
        Run(3f);
        Assert.Equal(0, wipe.GetFloat("_CircleSize"));
        Assert.False(mainCamera.enabled);
        Assert.False(resultCanvas.activeSelf);
        Run(1.2f);
        Assert.True(resultCanvas.activeSelf);
        // The penalty reads like (-55%), somewhere from 40 to 70 percent.
        Assert.Matches(@"^\(-(4\d|5\d|6\d|70) ?%\)$", penalty.text);
        int kept = int.Parse(earned.text);
        // The kept coins are 100 minus the penalty percent, within 1. For example, a 55% penalty
        // keeps 45, and the save holds 50 + 45 = 95.
        Assert.Equal(100 - int.Parse(penalty.text.Substring(2, 2)), kept, 1f);
        GameData saved = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(SaveFolder, "Savedata.json")));
        Assert.Equal(50 + kept, saved.Currencies[0]);
        Assert.Equal(new Vector2Int(1, 2), saved.StageProgress);
        // The first result shows the first tip and raises TipsProgress to 1.
        Assert.Equal(1, saved.TipsProgress);
        Assert.Equal("Tips : Time is HP", tipsTitle.text);

        // By 2.1 s later the count-up has moved every earned coin into the total.
        Run(2.1f);
        Assert.Equal(("0", (50 + kept).ToString()), (earned.text, total.text));
    }

    [Fact]
    public void EscapeJumpsAwayAndCountsTheCoinsWithoutPenalty()
    {
        Stage(100);
        Run(0.1f);
        // Escape plays the jump animation and shows frame 5 of direction 8.
        hero.EndGame(GameOverType.Escape);
        Run(0.1f);
        Assert.True(hero.GetComponent<Animator>().GetBool("Jump"));
        Assert.Same(sprites[8].sprites[5], hero.GetComponent<SpriteRenderer>().sprite);
        Run(4.05f);
        // An escape has no penalty: all 100 coins are earned, the total still shows the earlier
        // 50, and the save already holds 150.
        Assert.Equal(("100", "50", ""), (earned.text, total.text, penalty.text));
        Assert.Equal(150, SaveData.gameData.Currencies[0]);

        // Halfway through the count, earned and total have each moved about 50, and the count
        // sound has played once.
        Run(1.5f);
        Assert.InRange(int.Parse(earned.text), 45, 55);
        Assert.InRange(int.Parse(total.text), 95, 105);
        Assert.Equal(1, Source(2).Played.Count);
        Run(0.6f);
        Assert.Equal(("0", "150"), (earned.text, total.text));
        // Once the count ends, the count sound has still played only once.
        Assert.Equal(1, Source(2).Played.Count);
    }

    AudioSource Source(int index)
    {
        return TitleSaveAudioTests.Source(am, index);
    }

    [Fact]
    public void ABossWinKeepsTheMusicGivesABonusAndOpensTheNextStage()
    {
        Stage(100);
        Run(0.1f);
        // A boss win leaves the fade speed at 0 and adds 20 coins, so 100 becomes 120. The total
        // is 50 + 120 = 170, progress moves to stage 2 floor 0, and StoryProgress becomes 4.
        hero.EndGame(GameOverType.DefeatedBoss);
        Run(2.2f);
        Assert.Equal(0, am.Fadespeed);
        Assert.True(resultCanvas.activeSelf);
        Assert.Equal("120", earned.text);
        Assert.Contains("BossBonus", penalty.text);
        GameData saved = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(SaveFolder, "Savedata.json")));
        Assert.Equal((170, new Vector2Int(2, 0), 4), (saved.Currencies[0], saved.StageProgress, saved.StoryProgress));
    }

    [Fact]
    public void ProgressIsStoredForwardOnly()
    {
        Stage(0);
        // Result is called directly, and progress is stored only when it moves forward: (2, 4)
        // survives floor 10 of stage 1, and (1, 5) survives floor 3.
        resultCanvas.SetActive(true);
        SaveData.gameData.StageProgress = new Vector2Int(2, 4);
        StageManager.FloorNumber = 10;
        results.Result(GameOverType.Escape);
        Assert.Equal(new Vector2Int(2, 4), SaveData.gameData.StageProgress);

        SaveData.gameData.StageProgress = new Vector2Int(1, 5);
        StageManager.FloorNumber = 3;
        results.Result(GameOverType.Escape);
        Assert.Equal(new Vector2Int(1, 5), SaveData.gameData.StageProgress);
    }

    [Fact]
    public void TipsShowInOrderUntilMaxProgressThenAtRandomAmongTheStagesAndGeneralOnes()
    {
        Stage(0);
        resultCanvas.SetActive(true);
        // On stage 2 tips come in order until TipsProgress reaches 4, then at random from stage
        // 2's tips and the general ones; the Forest and Valley tips never appear.
        StageSetter.StageNumber = 2;
        var seen = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 60; i++)
        {
            results.Result(GameOverType.Escape);
            // Substring(7) drops the "Tips : " prefix from the title.
            seen.Add(tipsTitle.text.Substring(7));
        }
        Assert.Equal(new[] { "Time is HP", "Skills", "Equipment", "Selling" }, seen.GetRange(0, 4));
        Assert.Equal(4, SaveData.gameData.TipsProgress);
        Assert.Contains("Ocean", seen);
        Assert.DoesNotContain("Forest", seen);
        Assert.DoesNotContain("Valley", seen);
    }

    [Fact]
    public void GameOverClosesTheWipeAfterOneSecondAndShowsTheResultCameraAt31()
    {
        // GameOver on its own: the wipe opens to 1 in the first second and closes to 0 by 2 s, and
        // the result camera switches on between 3 and 3.2 s.
        Save();
        var cam = new GameObject("Camera");
        cam.SetActive(false);
        SceneMoveEffect sme = cam.AddComponent<SceneMoveEffect>();
        Set(sme, "IsMenu", true);
        Set(sme, "mat", wipe = new Material((Shader)null));
        cam.SetActive(true);
        var resultCamera = new GameObject("ResultUiCamera");
        resultCamera.SetActive(false);
        Set(Set(Add<GameOver>(), "ResultUiCamera", resultCamera), "SME", sme);

        Run(1f);
        Assert.Equal(1, wipe.GetFloat("_CircleSize"));
        Run(1f);
        Assert.Equal(0, wipe.GetFloat("_CircleSize"));
        Run(1f);
        Assert.False(resultCamera.activeSelf);
        Run(0.2f);
        Assert.True(resultCamera.activeSelf);
    }
}
