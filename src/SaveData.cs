/*
 * Loads and stores the game's persistent state as two JSON files in
 * Application.persistentDataPath, one for progress and one for settings, exposed through static
 * fields that other scripts read and edit. On Awake, unless LoadData is off, it creates default
 * files when the progress file is absent, then reads both and derives Parameter from the saved
 * levels. Save and SettingsSave overwrite each file with the current static object.
 * SetStageProgress saves only when a stage is beyond the stored best.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class SaveData : MonoBehaviour
{
    /// <summary>
    /// These defaults of 1 and 1 remain when loading is skipped; otherwise Awake replaces them
    /// using levels.
    /// </summary>
    public static int[] Parameter = new int[2] { 1, 1 };
    public static GameData gameData;
    public static SettingsData settings;
    string JsonPath;
    string JsonPath2;
    /// <summary>
    /// When false, Awake returns at once, so gameData and settings keep whatever they already hold.
    /// </summary>
    public bool LoadData = true;

    private void Awake()
    {
        if(!LoadData)
        {
            return;
        }

        SetPath();

        //存在しないならセーブデータ作る
        if (!File.Exists(JsonPath))
        {
            // Only the progress file's presence is checked. CreateOriginData writes both files and
            // fills gameData and settings, which the reads below then reload from disk.
            CreateOriginData();
        }

        //Gamedata
        StreamReader sr = new StreamReader(JsonPath);
        gameData = JsonUtility.FromJson<GameData>(sr.ReadToEnd());
        sr.Close();

        //Setting
        StreamReader sr2 = new StreamReader(JsonPath2);
        settings = JsonUtility.FromJson<SettingsData>(sr2.ReadToEnd());
        sr2.Close();

        // Parameter[0] grows by 2 per level from 5, and Parameter[1] by 10 per level from 60. For
        // example, levels {3, 2} give 9 and 70.
        Parameter[0] = 5 + 2 * (gameData.levels[0] - 1);
        Parameter[1] = 60 + 10 * (gameData.levels[1] - 1);
    }

    private void SetPath()
    {
        JsonPath = Application.persistentDataPath + "/Savedata.json";
        JsonPath2 = Application.persistentDataPath + "/Settings.json";
    }

    public void DeleteSavedataFile()
    {
        // The paths are set here because this can run on an instance whose Awake returned early
        // and never set them.
        SetPath();
        File.Delete(JsonPath);
        File.Delete(JsonPath2);
    }

    private void CreateOriginData()
    {
        //ファイル生成
        FileStream fs1 = File.Create(JsonPath);
        FileStream fs2 = File.Create(JsonPath2);
        fs1.Close();
        fs2.Close();

        // Defaults: currencies 50 and 0, three identical equipped active skills, one passive
        // skill, one of each kind in storage, both levels at 1, and ESlotOpened 5, which opens all
        // ten storage slots in the equipment menu.
        gameData = new GameData();
        gameData.Currencies = new int[2] { 50, 0 };
        gameData.equipingASkills = new ActiveSkillItemData[3]
        {
            new ActiveSkillItemData(15, 0, 0, 1),
            new ActiveSkillItemData(15, 0, 0, 1),
            new ActiveSkillItemData(15, 0, 0, 1),
        };

        gameData.equipingPSkill = new PassiveSkillItemData(0, 0, new PSIData(10, 1));

        gameData.StorageASkills = new List<ActiveSkillItemData>() { new ActiveSkillItemData(0, 5, 5, 1) };
        gameData.StoragePSkills = new List<PassiveSkillItemData>() { new PassiveSkillItemData(1, 0, new PSIData(0, 1)) };
        gameData.ESlotOpened = 5;
        gameData.levels = new int[2] { 1, 1 };

        settings = new SettingsData();
        settings.BGMVolume = 1;
        settings.SEVolume = 1;
        settings.StorySkip = true;
        // Save and SettingsSave fill the empty files just created, so Awake can read them right
        // after.
        Save();
        SettingsSave();
        Debug.Log("Created Savedata.json & Settings.json");
    }

    public static void Save()
    {
        string jsonStr = JsonUtility.ToJson(gameData);
        // With append set to false, the whole file is overwritten. The path is rebuilt here
        // because static methods can't reach the instance fields.
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/Savedata.json", false);
        writer.Write(jsonStr);
        //flush関数でstreamに残っているデータを書く
        writer.Flush();
        writer.Close();

        Debug.Log("Saved");
    }

    public static void SettingsSave()
    {
        string jsonStr = JsonUtility.ToJson(settings);
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/Settings.json", false);
        writer.Write(jsonStr);
        //flush関数でstreamに残っているデータを書く
        writer.Flush();
        writer.Close();

        Debug.Log("Saved");
    }

    public static void SetStageProgress(Vector2Int currentStage)
    {
        // Progress is compared as (x, y): x decides, and y only breaks ties. For example, with
        // stored (2, 5), current (3, 0) saves but (2, 3) does not.
        if (gameData.StageProgress.x < currentStage.x || (gameData.StageProgress.x == currentStage.x && gameData.StageProgress.y < currentStage.y))
        {
            gameData.StageProgress = currentStage;
            Save();
        }
    }
}

/// <summary>
/// JsonUtility writes and reads these public fields, and their names are the JSON keys.
/// </summary>
public class GameData
{
    public int StoryProgress;

    public int ResetCount;
    public Vector2Int StageProgress;
    public int[] levels;
    public int[] Currencies;
    public ActiveSkillItemData[] equipingASkills;
    public PassiveSkillItemData equipingPSkill;
    public List<ActiveSkillItemData> StorageASkills;
    public List<PassiveSkillItemData> StoragePSkills;
    public int ESlotOpened;
    public int StageTutorial;
    public int TipsProgress;
}

public class SettingsData
{
    public float BGMVolume;
    public float SEVolume;
    public bool StorySkip;
    /// <summary>
    /// CreateOriginData never sets Under or Barrier, so a fresh settings file stores them as true.
    /// </summary>
    public bool Under = true;
    public bool Barrier = true;
}
