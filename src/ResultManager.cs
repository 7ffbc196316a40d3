/*
 * Ends a run: each currency effect gets a penalty if the run ended on HpLimit or a bonus if the
 * boss was defeated, then stage progress, story progress and the tip counter are updated and
 * everything is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultManager:MonoBehaviour
{
    [SerializeField] TipsSetter tips;

    /// <summary>
    /// Indexed by stage number, e.g. beating stage 1's boss sets story progress 4.
    /// </summary>
    int[] StoryProgressToStage = { 2, 4, 6, 8, 12, 14, 16, 18 };

    [SerializeField] ResultCurrencyEffect[] RCEs;

    public void Result(GameOverType gameOverType)
    {
        foreach (var item in RCEs)
        {
            item.AddEarnedThing(gameOverType == GameOverType.HpLimit, gameOverType == GameOverType.DefeatedBoss);
        }

        int floor = StageManager.FloorNumber - 1;
        // The stored floor is FloorNumber - 1 and is raised only when both stored values are not
        // ahead of this run.
        if (SaveData.gameData.StageProgress.x <= StageSetter.StageNumber && SaveData.gameData.StageProgress.y <= floor)
        {
            SaveData.gameData.StageProgress = new Vector2Int(StageSetter.StageNumber, floor);
        }
           

            if (gameOverType == GameOverType.DefeatedBoss)
        {
            SaveData.SetStageProgress(new Vector2Int(StageSetter.StageNumber + 1, 0));
            EventMethodCaller.SetStoryProgress(StoryProgressToStage[StageSetter.StageNumber]);
        }
        
        // Shows the tip for the current count, then advances it until MaxProgress.
        tips.SetTips(SaveData.gameData.TipsProgress);
        if(SaveData.gameData.TipsProgress<tips.MaxProgress)SaveData.gameData.TipsProgress++;

        SaveData.Save();
    }
}
