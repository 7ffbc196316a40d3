/*
 * Sets up a stage scene from the StageInfos entry at StageNumber: keeps that stage's event object,
 * destroys the others, places the map and sets the starting FloorStrengthIndex. Start then
 * schedules the normal BGM unless this is the tutorial stage, and StartBossBGM fades the music out
 * and schedules the boss track after 0.7 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageSetter:MonoBehaviour
{
    [SerializeField] GameObject[] EventObjs;

    public static int StageNumber = 0;

    public static int FloorStrengthIndex = 0;

    List<AudioClip[]> BGM;

    /// <summary>
    /// Indexed by StageNumber to build Fungus block names in StageManager.
    /// </summary>
    public static string[] StageNames = new string[] { "Tutorial", "Forest1", "Ocean1", "Valley1" };

    float MaxBGMVolume;

    private void Awake()
    {
        MaxBGMVolume = SaveData.settings.BGMVolume;

        for (int i = 0; i < EventObjs.Length; i++)
        {
            // Relies on EventObjs being in stage order.
            if (i != StageNumber) Destroy(EventObjs[i]);
        }

        var info = Resources.Load<StageInfos>("StageInfos").infos[StageNumber];

        FloorStrengthIndex = info.StartFloorStrengthIndex;

        Instantiate(info.map, Vector3.zero, Quaternion.Euler(0, 0, 0));

        BGM = new List<AudioClip[]>();
        // Index 0 is the normal track and 1 the boss track, read by ChangeBGM.
        BGM.Add(info.NormalBGM);
        BGM.Add(info.BossBGM);
    }

    IEnumerator Start()
    {
        if (StageNumber == 0) yield break;

        
        yield return new WaitForSeconds(0.2f);
       
        AudioManager.Instance.SetSucheduledBGM(BGM[0]);
        AudioManager.Instance.Filter_SetActive(true);

    }

    public void StartBossBGM()
    {
        StartCoroutine(ChangeBGM(1));
    }

    IEnumerator ChangeBGM(int AudioIndex)
    {
        // Negative speed fades out, at twice the stored volume.
        AudioManager.Instance.Fadespeed = -MaxBGMVolume *2;
        yield return new WaitForSeconds(0.7f);
        AudioManager.Instance.SetSucheduledBGM(BGM[AudioIndex]);
    }
}
