using System.IO;
using UnityEngine;
using Xunit;

public class SaveDataTests : Host
{
    [Fact]
    public void FirstStartCreatesTheSaveAndSettingsWithTheStartingData()
    {
        Save();

        string save = File.ReadAllText(Path.Combine(SaveFolder, "Savedata.json"));
        GameData loaded = JsonUtility.FromJson<GameData>(save);
        Assert.Equal(new[] { 50, 0 }, loaded.Currencies);
        Assert.Equal(15, loaded.equipingASkills[2].asidIndex);
        Assert.Equal(0, loaded.StorageASkills[0].asidIndex);
        Assert.Equal(5, loaded.ESlotOpened);
        Assert.True(JsonUtility.FromJson<SettingsData>(File.ReadAllText(Path.Combine(SaveFolder, "Settings.json"))).StorySkip);
        Assert.Equal(new[] { 5, 60 }, SaveData.Parameter);
    }
}
