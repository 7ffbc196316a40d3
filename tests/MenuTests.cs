/*
 * Drives the menu-scene components through a simulated engine. Each test builds the objects a
 * scene would hold, wires their serialized fields with Set, then steps time with Run and checks
 * labels, canvases, audio, the save files and progress. Audio builds the audio manager, and tests
 * read its sources back by index: 0 intro, 1 loop, 2 SE. Asleep puts a component on an inactive
 * object so fields can be set before it wakes, and the test activates it afterwards. StageSelect
 * and LevelUp are shared setups that return the pieces their tests assert on, and Saved reads the
 * game save back from the test's folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Host
{
    /// <summary>The AudioManager with its intro, loop and SE sources (each with its filter).</summary>
    internal static AudioSource[] Audio()
    {
        var am = Add<AudioManager>();
        var sources = new[] { "BGM_intro", "BGM_loop", "SE" }
            .Select(f => Make(f, typeof(AudioSource), typeof(AudioLowPassFilter)).GetComponent<AudioSource>()).ToArray();
        Set(am, "BGM_intro", sources[0]);
        Set(am, "BGM_loop", sources[1]);
        Set(am, "SE", sources[2]);
        // CommonSE is given in this order, and the tests look for the clip named tap as the last
        // SE played after StartLoad.
        Set(am, "CommonSE", new[] { Clip("tap"), Clip("se1"), Clip("coin") });
        return sources;
    }

    internal static AudioClip Clip(string name)
    {
        // A tiny clip of 100 samples, one channel at 100 Hz, not streamed; the tests only ever
        // check its name.
        return AudioClip.Create(name, 100, 1, 100, false);
    }

    // Set its fields before it wakes.
    internal static T Asleep<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // The object is deactivated first, so adding the component does not wake it yet; the
        // caller sets its fields and then calls SetActive(true).
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    internal static GameData Saved(string folder)
    {
        // Reads the file the save object wrote, so assertions see what reached disk rather than
        // the in-memory SaveData.gameData.
        return JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(folder, "Savedata.json")));
    }

    GameData Saved()
    {
        return Saved(SaveFolder);
    }

    [Fact]
    public void MenuShowsPageZeroThenThePageTheLoadAnimationAsksFor()
    {
        Save();
        var audio = Audio();
        var menu = Asleep<MenuChanger>();
        var canvases = Enumerable.Range(0, 5).Select(i => Add<Canvas>()).ToArray();
        var label = Add<Text>();
        var animator = Add<Animator>();
        var bgm = Clip("menu");
        Set(menu, "canvases", canvases);
        Set(menu, "LabelText", label);
        Set(menu, "animator", animator);
        Set(menu, "BGMClip", bgm);
        // The menu is woken only after every field is set, so on waking it shows page zero, sets
        // the label and puts its music on the loop source.
        menu.gameObject.SetActive(true);

        Assert.Equal("ダンジョン", label.text);
        Assert.Equal(new[] { true, false, false, false, false }, canvases.Select(c => c.enabled));
        Assert.Same(bgm, audio[1].clip);

        // StartLoad records page 4, raises the animator's Load flag and plays tap; the page itself
        // changes only when ChangeMenu is called, as the load animation would call it.
        menu.StartLoad(4);
        Assert.True(animator.GetBool("Load"));
        Assert.Equal("tap", audio[2].Played.Last().name);
        menu.ChangeMenu();
        Assert.Equal("設定", label.text);
        Assert.Equal(new[] { false, false, false, false, true }, canvases.Select(c => c.enabled));
    }

    (StageSelectCanvas select, Button[] buttons, Canvas[] tutorial, Text[] flavor) StageSelect(int stage, int floor)
    {
        Save();
        // StageProgress is (stage, floor); it decides which stage buttons show and how far each
        // progress image is filled.
        SaveData.gameData.StageProgress = new Vector2Int(stage, floor);
        Audio();
        var select = Asleep<StageSelectCanvas>();
        var buttons = Enumerable.Range(0, 3).Select(i => Add<Button>()).ToArray();
        foreach (var button in buttons)
        {
            for (int i = 0; i < 4; i++)
            {
                // Each button gets four Image children. Child 3 is the progress fill checked by
                // the tests, and child 0 is the one that grows when its stage is selected.
                var child = Make("child" + i, typeof(Image), typeof(Button));
                child.transform.SetParent(button.transform);
                child.GetComponent<Image>().fillAmount = 0;
            }
        }
        var sme = Add<SceneMoveEffect>();
        Set(sme, "mat", new Material((Shader)null));
        Set(sme, "IsMenu", true);
        var tutorial = Enumerable.Range(0, 3).Select(i => Add<Canvas>()).ToArray();
        foreach (var canvas in tutorial)
        {
            // Tutorial canvases start hidden so the test can see which one StartStage turns on.
            canvas.enabled = false;
        }
        var flavor = new[] { Add<Text>(), Add<Text>() };
        Set(select, "StageButtons", buttons);
        Set(select, "StageParent", Add<RectTransform>());
        Set(select, "SME", sme);
        Set(select, "TutorialCanvas", tutorial);
        Set(select, "flavorTexts", flavor);
        select.AnimationTime = 2;
        select.gameObject.SetActive(true);
        // One short step runs the first frame, so the buttons already reflect progress when the
        // caller asserts.
        Run(0.02f);
        return (select, buttons, tutorial, flavor);
    }

    static Image Child(Button button, int i)
    {
        return button.transform.GetChild(i).GetComponent<Image>();
    }

    [Fact]
    public void StageSelectShowsProgressGrowsTheChosenStageAndStartsItWithTheTutorial()
    {
        var (select, buttons, tutorial, flavor) = StageSelect(2, 2);
        Assert.Equal(0, Child(buttons[0], 3).fillAmount);
        Assert.Equal(0.684f, Child(buttons[1], 3).fillAmount, 3);
        Assert.False(buttons[2].gameObject.activeSelf);

        // Selecting 1 and then 2, a second apart, leaves only the last choice grown: button 2's
        // child 0 is full, button 1's is back to 0, and the selected button is no longer
        // interactable.
        select.OnStageSelected(1);
        Run(1);
        select.OnStageSelected(2);
        Run(1);
        Assert.Equal(0, Child(buttons[0], 0).fillAmount);
        Assert.Equal(1, Child(buttons[1], 0).fillAmount);
        Assert.True(buttons[0].interactable);
        Assert.False(buttons[1].interactable);

        // StartStage(1) sets floor 1 with 5 floors remaining and stage number 1, fills both flavor
        // texts, and sets the music fade speed to -1.
        select.StartStage(1);
        Assert.Equal((1, 5, 1), (StageManager.FloorNumber, StageManager.remainedFloor, StageSetter.StageNumber));
        Assert.Equal("Forest1", flavor[0].text);
        Assert.StartsWith("A quiet forest", flavor[1].text);
        Assert.Equal(-1, AudioManager.Instance.Fadespeed);
        // On a fresh save the first tutorial canvas appears after 1.6 s, and
        // ChangeTutorialCanvas(false) then moves on to the second.
        Run(1.6f);
        Assert.True(tutorial[0].enabled);
        select.ChangeTutorialCanvas(false);
        Assert.Equal(new[] { false, true }, tutorial.Take(2).Select(c => c.enabled));
        Run(2);
        // No scene loads while the tutorial is open; the stage scene loads one frame after
        // LoadScene is called.
        Assert.Empty(Engine.LoadedScenes);
        select.LoadScene();
        Run(0.02f);
        Assert.Equal("ForestStage1", Engine.LoadedScenes.Last());
    }

    [Fact]
    public void LaterVisitShowsCanvasTwoLoadsByItselfAndLocksSelection()
    {
        var (select, buttons, tutorial, _) = StageSelect(3, 5);
        Assert.Equal(0.368f, Child(buttons[2], 3).fillAmount, 3);
        // With StageTutorial at 1, starting stage 3 opens canvas 2 instead of canvas 0, and the
        // scene then loads by itself without a LoadScene call.
        SaveData.gameData.StageTutorial = 1;
        select.OnStageSelected(3);
        select.StartStage(3);
        // A selection made after StartStage is ignored, so button 1 stays interactable, and stage
        // 3 begins at floor 8.
        select.OnStageSelected(1);
        Assert.True(buttons[0].interactable);
        Assert.Equal(8, StageManager.FloorNumber);
        Run(1.6f);
        Assert.True(tutorial[2].enabled);
        Assert.False(tutorial[0].enabled);
        Run(1);
        Assert.Equal("ForestStage1", Engine.LoadedScenes.Last());
    }

    (LevelUpButton level, CoinManager coins, Text[] values, Text[] costs) LevelUp(int coins)
    {
        Save();
        // Currencies[0] is the coin count that the level-up buttons spend and that CoinManager
        // shows as amount.
        SaveData.gameData.Currencies[0] = coins;
        Audio();
        var cm = Add<Text>().gameObject.AddComponent<CoinManager>();
        var level = Add<LevelUpButton>();
        var values = new[] { Add<Text>(), Add<Text>() };
        var costs = new[] { Add<Text>(), Add<Text>() };
        Set(level, "CM", cm);
        Set(level, "showingValueTexts", values);
        Set(level, "neededCoinTexts", costs);
        Set(level, "PS", Add<ParticleSystem>());
        Set(level, "particleColors", new[] { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1) });
        // One frame lets the button fill in its value and cost texts.
        Run(0.02f);
        return (level, cm, values, costs);
    }

    [Fact]
    public void LevelUpSpendsCoinsRaisesTheStatAndSavesAgainLater()
    {
        var (level, cm, values, costs) = LevelUp(100);
        Assert.Equal(new[] { "5", "60" }, values.Select(t => t.text));
        Assert.Equal("40", costs[0].text);

        // Buying stat 0: 100 - 40 leaves 60 coins, the level becomes 2, the value shows 7 and the
        // next cost 70, and the save file is written at once.
        level.OnButton(0);
        Assert.Equal("7", values[0].text);
        Assert.Equal("70", costs[0].text);
        Assert.Equal(60, Saved().Currencies[0]);
        Assert.Equal(2, Saved().levels[0]);
        // Buying stat 1 with the 60 left leaves 20, so its cost was also 40; Parameter[1] and its
        // text become 70.
        level.OnButton(1);
        Assert.Equal(("70", 70, 20), (values[1].text, SaveData.Parameter[1], Saved().Currencies[0]));

        // Deleting the file exposes a second, delayed save: 0.6 s later it is written again with
        // both levels at 2.
        File.Delete(Path.Combine(SaveFolder, "Savedata.json"));
        Run(0.6f);
        Assert.Equal(new[] { 2, 2 }, Saved().levels);
    }

    [Fact]
    public void LevelUpNeedsMoreCoinsThanTheCost()
    {
        // 40 coins exactly match the stat 1 cost, and the purchase is refused: the value stays 60,
        // the coins stay 40 and the level stays 1.
        var (level, cm, values, _) = LevelUp(40);
        level.OnButton(1);
        Assert.Equal("60", values[1].text);
        Assert.Equal(40, cm.amount);
        Assert.Equal(1, SaveData.gameData.levels[1]);
    }

    [Fact]
    public void SettingsShowSavedValuesAndWriteOnceAfterTheLastChange()
    {
        Save();
        var audio = Audio();
        var settings = Asleep<SettingsChanger>();
        var sliders = new[] { Add<Slider>(), Add<Slider>() };
        var text = Add<Text>();
        Set(settings, "sliders", sliders);
        Set(settings, "ButtonText", text);
        // The listeners are wired as the scene's sliders would be; each passes its slider index to
        // ChangeVolume (0 BGM, 1 SE).
        sliders[0].onValueChanged.AddListener(v => settings.ChangeVolume(0));
        sliders[1].onValueChanged.AddListener(v => settings.ChangeVolume(1));
        // SEVolume is set before activation so the sliders load it on waking, while BGM keeps its
        // value of 1.
        SaveData.settings.SEVolume = 0.6f;
        settings.gameObject.SetActive(true);
        Run(0.02f);
        Assert.Equal((1f, 0.6f), (sliders[0].value, sliders[1].value));
        Assert.Equal("On", text.text);

        sliders[0].value = 0.3f;
        sliders[1].value = 0.4f;
        settings.ChangeBool();
        // The slider changes reach the intro and SE sources at once, and ChangeBool flips the
        // button text to Off.
        Assert.Equal((0.3f, 0.4f), (audio[0].volume, audio[2].volume));
        Assert.Equal("Off", text.text);
        string file = Path.Combine(SaveFolder, "Settings.json");
        // At 0.3 s the file still holds BGM 1; by 0.6 s it holds all the new values. The write is
        // therefore delayed and happens once, after the last change.
        Run(0.3f);
        Assert.Equal(1, JsonUtility.FromJson<SettingsData>(File.ReadAllText(file)).BGMVolume);
        Run(0.3f);
        var saved = JsonUtility.FromJson<SettingsData>(File.ReadAllText(file));
        Assert.Equal((0.3f, 0.4f, false), (saved.BGMVolume, saved.SEVolume, saved.StorySkip));

        SaveData.gameData.StageTutorial = 3;
        // ResetTutorial writes StageTutorial back to 0 in the save file.
        settings.ResetTutorial();
        Assert.Equal(0, Saved().StageTutorial);
    }

    [Fact]
    public void DebugSkillSetterEquipsTheTypedSkillAndRefusesText()
    {
        Save();
        var setter = Add<DebugSkillSetter>();
        setter.index = 1;
        // Each input field holds a label child first and a Text child second. The values are read
        // in the order asidIndex, ATK, Bullet, CT_Mag for slot index 1.
        var fields = new[] { "3", "12", "4", "0.8" }.Select(v =>
        {
            var field = Make("field");
            field.transform.SetParent(setter.transform);
            Make("label").transform.SetParent(field.transform);
            var text = Make("text", typeof(Text)).GetComponent<Text>();
            text.transform.SetParent(field.transform);
            text.text = v;
            return text;
        }).ToArray();
        Run(0.02f);

        setter.OnButton();
        var skill = SaveData.gameData.equipingASkills[1];
        Assert.Equal((3, 12, 4, 0.8f), (skill.asidIndex, skill.ATK, skill.Bullet, skill.CT_Mag));

        // Text that cannot be parsed throws a FormatException and leaves the skill already
        // equipped in slot 1 in place.
        fields[1].text = "lots";
        Assert.Throws<FormatException>(() => setter.OnButton());
        Assert.Same(skill, SaveData.gameData.equipingASkills[1]);
    }

    [Fact]
    public void TesterShowsVSyncCount()
    {
        var text = Add<Text>();
        Set(Add<Tester>(), "text", text);
        // Tester writes QualitySettings.vSyncCount into its text after one frame.
        QualitySettings.vSyncCount = 0;
        Run(0.02f);
        Assert.Equal("0", text.text);
    }
}
