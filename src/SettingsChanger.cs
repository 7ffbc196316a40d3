/*
 * Binds the settings screen to SaveData.settings. The sliders and the story-skip label start from
 * the saved values, and each change updates settings at once, while a 0.5 s timer delays the write
 * to disk. Each change restarts the timer, so a dragged slider is saved once, half a second after
 * it stops moving.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsChanger : MonoBehaviour
{
    [SerializeField] Slider[] sliders;
    [SerializeField] Text ButtonText;

    float time;

    bool skip;

    private void Start()
    {
        sliders[0].value = SaveData.settings.BGMVolume;
        sliders[1].value = SaveData.settings.SEVolume;
        skip = SaveData.settings.StorySkip;
        ButtonText.text = skip ? "On" : "Off";
    }

    private void Update()
    {
        if(time > 0)
        {
            time -= Time.deltaTime;
            if(time <= 0)
            {
                SaveData.SettingsSave();
                time = 0;
            }
        }
    }

    public void ChangeVolume(int index)
    {
        float value = sliders[index].value;
        // Index 0 is BGM and 1 is SE; any other index changes nothing but still restarts the save
        // timer.
        switch(index)
        {
            case 0:
                SaveData.settings.BGMVolume = value;
                AudioManager.Instance.SetBGMVolume(value);
                break;

            case 1:
                SaveData.settings.SEVolume = value;
                AudioManager.Instance.SetSEVolume(value);
                break;
        }
        time = 0.5f;
    }

    public void ChangeBool()
    {
        // The inverted local copy is written rather than a value read from settings, which keeps
        // skip and the saved flag in step.
        SaveData.settings.StorySkip = !skip;
        skip = !skip;
        ButtonText.text = skip ? "On" : "Off";
        time = 0.5f;
    }

    public void ResetTutorial()
    {
        // Progress is saved immediately here, since the timer only writes settings.
        SaveData.gameData.StageTutorial = 0;
        SaveData.Save();
    }
}
