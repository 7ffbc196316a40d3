/*
 * Exercises the title screen, the save and settings files and the audio manager through the Host
 * test base, which builds scene objects, advances time with Run and records scene loads in Engine.
 * The builders here create a GameObject while it is inactive, add components, fill named private
 * fields with Set and only then activate it. This way Awake runs with its fields already in place.
 * Most tests call Save first so that SaveData.gameData and settings exist before the title or
 * audio code reads them. They then run frames and check sources, files or loaded scenes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleSaveAudioTests : Host
{
    /// <summary>
    /// Both files sit in the Host's SaveFolder, and tests parse them directly to check what
    /// SaveData wrote.
    /// </summary>
    string SaveFile => Path.Combine(SaveFolder, "Savedata.json");
    string SettingsFile => Path.Combine(SaveFolder, "Settings.json");

    /// <summary>The scene's AudioManager: intro and loop sources with low-pass filters, and an SE source.</summary>
    internal static AudioManager Audio(params AudioClip[] commonSE)
    {
        var go = new GameObject("AudioManager");
        go.SetActive(false);
        AudioManager am = go.AddComponent<AudioManager>();
        // The child order fixes the indices used by Source: 0 is the intro, 1 the loop and 2 the
        // SE source.
        foreach (string name in new[] { "BGM_intro", "BGM_loop", "SE" })
        {
            var child = new GameObject(name);
            child.transform.SetParent(go.transform);
            // Only the two BGM children get a low-pass filter, and Filter_SetActive switches
            // exactly those.
            if (name != "SE")
            {
                child.AddComponent<AudioLowPassFilter>();
            }
            AudioSource source = child.AddComponent<AudioSource>();
            source.loop = name == "BGM_loop";
            // Each source goes into the AudioManager field whose name matches the child's name.
            Set(am, name, source);
        }
        Set(am, "CommonSE", commonSE);
        go.SetActive(true);
        return am;
    }

    internal static AudioSource Source(AudioManager am, int index)
    {
        return am.transform.GetChild(index).GetComponent<AudioSource>();
    }

    /// <summary>
    /// A rate of 1000 samples per second on one channel makes the sample count equal the
    /// milliseconds, so Clip("intro", 2) gives 2000 samples, a clip two seconds long.
    /// </summary>
    internal static AudioClip Clip(string name, float seconds = 1)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>
    /// The title object gets its own Image, whose alpha the fade test reads, and a null cover is
    /// replaced by a fresh Image so BlackCover is always filled.
    /// </summary>
    static SceneFader Title(Image titleImage, Sprite alternate, Image cover = null)
    {
        var go = new GameObject("Title");
        go.SetActive(false);
        SceneFader fader = go.AddComponent<SceneFader>();
        go.AddComponent<Image>();
        Set(fader, "titleImage", titleImage);
        Set(fader, "BlackCover", cover ?? Add<Image>());
        Set(fader, "title", alternate);
        go.SetActive(true);
        return fader;
    }

    [Fact]
    public void TitleFadesInTakesATapAfterTwoSecondsAndLoadsTheMenuOnce()
    {
        Save();
        // Progress 2 keeps the title from redirecting to Opening or Tutorial, so the only load
        // left is Menu.
        SaveData.gameData.StoryProgress = 2;
        AudioManager am = Audio();
        var titleImage = Add<Image>();
        var alternate = new Sprite();
        var cover = Add<Image>();
        SceneFader fader = Title(titleImage, alternate, cover);

        // A tap at one second is ignored. By 2.1 seconds the sprite has switched, the title's own
        // image is clear and nothing has loaded. The second tap starts the BGM fade (Fadespeed -1)
        // and the cover fade, and Menu loads exactly once by 3.6 seconds.
        Run(1f);
        fader.TapToStart();
        Run(1.1f);
        Assert.Same(alternate, titleImage.sprite);
        Assert.Equal(0, fader.GetComponent<Image>().color.a, 2);
        Assert.Equal(0, am.Fadespeed);
        Assert.Empty(Engine.LoadedScenes);

        fader.TapToStart();
        Run(0.5f);
        Assert.Equal(-1, am.Fadespeed);
        Assert.InRange(cover.color.a, 0.3f, 0.7f);
        Run(1f);
        Assert.Equal(new[] { "Menu" }, Engine.LoadedScenes);
    }

    [Fact]
    public void StoryProgressZeroOpensTheOpeningAndOneTheTutorial()
    {
        // Each title starts under a different StoryProgress. Progress 0 loads Opening and 1 loads
        // Tutorial, while progress 3 neither loads a scene nor sets the sprite within 0.1 seconds.
        Save();
        Title(Add<Image>(), new Sprite());
        Run(0.1f);
        SaveData.gameData.StoryProgress = 1;
        Title(Add<Image>(), new Sprite());
        Run(0.1f);
        SaveData.gameData.StoryProgress = 3;
        var image = Add<Image>();
        Title(image, new Sprite());
        Run(0.1f);
        Assert.Null(image.sprite);
        Assert.Equal(new[] { "Opening", "Tutorial" }, Engine.LoadedScenes);
    }

    [Fact]
    public void InitializerFixesTheWidthAt720KeepingTheAspect()
    {
        Add<Initializer>();
        Run(0.1f);
        // Keeping the aspect with the width fixed at 720 yields 1280, so the Host's screen is
        // 9:16.
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
    }

    [Fact]
    public void FirstStartCreatesTheSaveAndSettingsWithTheStartingData()
    {
        Save();

        GameData loaded = JsonUtility.FromJson<GameData>(File.ReadAllText(SaveFile));
        Assert.Equal(new[] { 50, 0 }, loaded.Currencies);
        Assert.Equal(15, loaded.equipingASkills[2].asidIndex);
        Assert.Equal(0, loaded.StorageASkills[0].asidIndex);
        Assert.Equal(5, loaded.ESlotOpened);
        Assert.True(JsonUtility.FromJson<SettingsData>(File.ReadAllText(SettingsFile)).StorySkip);
        // Parameter follows the saved levels: 5 and 60 at the start, and 9 and 80 once levels
        // become 3 and 3 in the next test.
        Assert.Equal(new[] { 5, 60 }, SaveData.Parameter);
    }

    [Fact]
    public void ALaterStartLoadsWhatSaveAndSettingsSaveWrote()
    {
        Save();
        SaveData.gameData.levels = new[] { 3, 3 };
        SaveData.gameData.Currencies[0] = 777;
        SaveData.Save();
        SaveData.settings.BGMVolume = 0.3f;
        SaveData.SettingsSave();
        // Clearing both statics forces the second Save() to read the values back from disk rather
        // than reuse the objects in memory.
        SaveData.gameData = null;
        SaveData.settings = null;

        Save();
        Assert.Equal(777, SaveData.gameData.Currencies[0]);
        Assert.Equal(0.3f, SaveData.settings.BGMVolume);
        Assert.Equal(new[] { 9, 80 }, SaveData.Parameter);
    }

    [Fact]
    public void DeleteSavedataFileRemovesBothFilesAndLoadDataOffReadsNothing()
    {
        Save().DeleteSavedataFile();
        Assert.False(File.Exists(SaveFile) || File.Exists(SettingsFile));

        SaveData.gameData = null;
        var go = new GameObject("SaveData");
        go.SetActive(false);
        // With LoadData false, activation neither loads nor creates a save, so gameData stays null
        // and no file appears.
        Set(go.AddComponent<SaveData>(), "LoadData", false);
        go.SetActive(true);
        Assert.Null(SaveData.gameData);
        Assert.False(File.Exists(SaveFile));
    }

    [Fact]
    public void SetStageProgressSavesOnlyAStageFurtherOn()
    {
        Save();
        // The first component is compared first. (1,5) is behind (1,9) and (0,12) is behind stage
        // 1, so neither writes; the in-memory 9 never reaches the file. (2,1) is further on and is
        // saved even though its second value is smaller.
        SaveData.gameData.StageProgress = new Vector2Int(1, 9);
        SaveData.SetStageProgress(new Vector2Int(1, 5));
        SaveData.SetStageProgress(new Vector2Int(0, 12));
        Assert.False(File.ReadAllText(SaveFile).Contains("\"y\":9"));
        Assert.Equal(new Vector2Int(1, 9), SaveData.gameData.StageProgress);

        SaveData.SetStageProgress(new Vector2Int(2, 1));
        Assert.Equal(new Vector2Int(2, 1), JsonUtility.FromJson<GameData>(File.ReadAllText(SaveFile)).StageProgress);
    }

    [Fact]
    public void ScheduledBgmPlaysTheIntroThenTheLoopAtTheIntrosLength()
    {
        Save();
        AudioManager am = Audio();
        Run(0.1f);
        AudioClip intro = Clip("intro", 2), loop = Clip("loop");
        // The intro starts at once on source 0 and the loop is due on source 1 when the 2-second
        // intro ends. At 1.9 seconds it has not started; at 2.0 it has, and the intro has stopped.
        am.SetSucheduledBGM(new[] { intro, loop });
        Assert.Equal(new[] { intro }, Source(am, 0).Played);
        Run(1.9f);
        Assert.Empty(Source(am, 1).Played);
        Run(0.1f);
        Assert.Equal(new[] { loop }, Source(am, 1).Played);
        Assert.False(Source(am, 0).isPlaying);
    }

    [Fact]
    public void OneClipOrPlayBgmLoopsThatClipAndCancelsAPendingIntro()
    {
        Save();
        AudioManager am = Audio();
        Run(0.1f);
        AudioClip single = Clip("single"), other = Clip("other");
        // A one-clip schedule loops on source 1. The following two-clip call queues a 5-second
        // intro, but PlayBGM cancels the pending loop, so after 6 seconds source 1 has played only
        // single and other.
        am.SetSucheduledBGM(new[] { single });
        am.SetSucheduledBGM(new[] { Clip("intro", 5), Clip("loop") });
        am.PlayBGM(other);
        Run(6f);
        Assert.Equal(new[] { single, other }, Source(am, 1).Played);
        Assert.True(Source(am, 1).isPlaying);
        Assert.False(Source(am, 0).isPlaying);
    }

    [Fact]
    public void SoundEffectsPlayStopAndPlayCommonClips()
    {
        Save();
        AudioClip common = Clip("common"), se = Clip("se"), shot = Clip("shot");
        AudioManager am = Audio(Clip("zero"), common);
        Run(0.1f);
        // SetSE, PlayCommonSE and PlaySE all play through source 2 in call order, and index 1
        // picks the second CommonSE entry. StopSE both stops that source and clears its clip.
        am.SetSE(se);
        am.PlayCommonSE(1);
        am.PlaySE(shot);
        Assert.True(Source(am, 2).isPlaying);
        am.StopSE();
        Assert.False(Source(am, 2).isPlaying);
        Assert.Null(Source(am, 2).clip);
        Assert.Equal(new[] { se, common, shot }, Source(am, 2).Played);
    }

    [Fact]
    public void VolumesComeFromTheSettingsAndFadesStopAtZeroOrTheSavedVolume()
    {
        Save();
        SaveData.settings.BGMVolume = 0.5f;
        SaveData.settings.SEVolume = 0.25f;
        AudioManager am = Audio();
        Run(0.1f);
        // Both BGM sources take BGMVolume and the SE source takes SEVolume.
        Assert.Equal((0.5f, 0.5f, 0.25f), (Source(am, 0).volume, Source(am, 1).volume, Source(am, 2).volume));

        // A negative Fadespeed lowers BGM volume until it reaches 0 and then resets itself to 0. A
        // positive one raises it back to the saved 0.5 and stops there.
        am.Fadespeed = -1;
        Run(1f);
        Assert.Equal((0f, 0f), (Source(am, 0).volume, am.Fadespeed));

        am.Fadespeed = 1;
        Run(1f);
        Assert.Equal(0.5f, Source(am, 1).volume, 1);
        Assert.Equal(0, am.Fadespeed);
    }

    [Fact]
    public void FiltersStartOffAndSwitchTogether()
    {
        Save();
        AudioManager am = Audio();
        Run(0.1f);
        Assert.False(am.GetComponentInChildren<AudioLowPassFilter>().enabled);
        // Filters start disabled, and one call enables both BGM filters together.
        am.Filter_SetActive(true);
        Assert.All(am.GetComponentsInChildren<AudioLowPassFilter>(), f => Assert.True(f.enabled));
    }

    [Fact]
    public void BgmFilterLowersTheCutoffWhileHeldAndRestoresIt()
    {
        var go = Make("BGM", typeof(AudioLowPassFilter), typeof(BGMFilter));
        // While the pointer is held, the cutoff drops to 2000 Hz within 0.6 seconds. After release
        // it returns to 22000 Hz within 0.25 seconds.
        Engine.SetPointer(true, Vector2.zero);
        Run(0.6f);
        Assert.Equal(2000, go.GetComponent<AudioLowPassFilter>().cutoffFrequency);
        Engine.SetPointer(false, Vector2.zero);
        Run(0.25f);
        Assert.Equal(22000, go.GetComponent<AudioLowPassFilter>().cutoffFrequency);
    }

    [Fact]
    public void TheSingletonIsTheSceneOnesOrOneFromResourcesAndASecondLosesItsComponent()
    {
        Save();
        GameObject prefab = Prefab("AudioManager");
        prefab.AddComponent<AudioManager>();
        Engine.ProvidePrefab("AudioManager", prefab);
        // With no AudioManager in the scene, Instance instantiates the provided Resources prefab,
        // which is why the name ends in (Clone).
        AudioManager made = AudioManager.Instance;
        Assert.NotSame(prefab, made.gameObject);
        Assert.Equal("AudioManager(Clone)", made.name);

        Engine.Clear();
        // After Clear, the first scene AudioManager becomes Instance. The second keeps its
        // GameObject but loses its AudioManager component once a frame runs.
        AudioManager first = Audio();
        AudioManager second = Audio();
        Assert.Same(first, AudioManager.Instance);
        Assert.True(second.gameObject);
        Run(0.1f);
        Assert.Null(second.GetComponent<AudioManager>());
    }
}
