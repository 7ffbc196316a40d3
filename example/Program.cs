/*
 * Builds the title scene by hand and drives it. It first notes whether a save file exists, then
 * creates the save, audio, initializer and title objects, keeping the audio and title objects
 * inactive while their serialized fields are filled. It then runs the frame loop and, if no scene
 * has been requested yet, waits for the fade, taps to start and prints a report.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host part of starting the game: builds the title scene's objects from the real classes,
/// runs the loop, taps to start once the title has faded in, and prints what the title did.
/// </summary>
public static class Program
{
    public static void Main()
    {
        string folder = Application.persistentDataPath;
        // Checked before SaveData is created, so it tells whether a save existed before this run.
        bool isNew = !File.Exists(Path.Combine(folder, "Savedata.json"));

        new GameObject("SaveData").AddComponent<SaveData>();

        var audio = new GameObject("AudioManager");
        // Kept inactive so AudioManager's Awake and OnEnable run only when it is reactivated
        // below, after its three sources are assigned.
        audio.SetActive(false);
        AudioManager manager = audio.AddComponent<AudioManager>();
        Engine.SetField(manager, "BGM_intro", Source(audio, "BGM_intro", true));
        Engine.SetField(manager, "BGM_loop", Source(audio, "BGM_loop", true));
        Engine.SetField(manager, "SE", Source(audio, "SE", false));
        audio.SetActive(true);

        new GameObject("Initializer").AddComponent<Initializer>();

        var title = new GameObject("Title");
        // Same order for the fader: its images and sprite are set before the object wakes.
        title.SetActive(false);
        SceneFader fader = title.AddComponent<SceneFader>();
        title.AddComponent<Image>();
        Engine.SetField(fader, "titleImage", new GameObject("TitleImage").AddComponent<Image>());
        Engine.SetField(fader, "BlackCover", new GameObject("BlackCover").AddComponent<Image>());
        Engine.SetField(fader, "title", new Sprite());
        title.SetActive(true);

        // 0.1 s is 6 frames of 1/60 s, which is enough for every Start and a few updates to run.
        Engine.Step(0.1f);
        bool fadedIn = false;
        // If no scene has been requested, the game is still on the title. It then gets 2 s (120
        // frames) to fade in, takes the tap, and runs 1.5 s (90 frames) more.
        if (Engine.LoadedScenes.Count == 0)
        {
            Engine.Step(2f);
            fadedIn = true;
            fader.TapToStart();
            Engine.Step(1.5f);
        }

        Console.WriteLine("Save folder: " + folder);
        Console.WriteLine(isNew ? "New save: made Savedata.json and Settings.json" : "Save: loaded, story progress " + SaveData.gameData.StoryProgress);
        Console.WriteLine("Screen: " + Screen.width + "x" + Screen.height);
        if (fadedIn)
        {
            Console.WriteLine("Title: faded in and took the tap");
        }
        Console.WriteLine("Scene asked for: " + string.Join(", ", Engine.LoadedScenes));
    }

    /// <summary>
    /// Makes a named child of parent with an AudioSource. The two BGM sources also get a low-pass
    /// filter; SE does not.
    /// </summary>
    static AudioSource Source(GameObject parent, string name, bool filtered)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        if (filtered)
        {
            go.AddComponent<AudioLowPassFilter>();
        }
        return go.AddComponent<AudioSource>();
    }
}
