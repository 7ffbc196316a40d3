/*
 * Story and boss event hooks. AppearAnimation finds the Boss-tagged objects, and
 * OnEndEncountingBossEvent reuses that list, activates each boss and caches the player's
 * PlayerMove. OnKilledBoss needs that cached player, so OnEndEncountingBossEvent must run first.
 * The remaining methods copy save values into Flowchart variables, set the Skip flag and advance
 * StoryProgress.
 */
using UnityEngine;
using Fungus;

public class EventMethodCaller : MonoBehaviour {
    GameObject[] bosses;
    PlayerMove player;
    SceneMoveEffect mainCamera;
    GameObject ResultCamera;

    public void OnEndEncountingBossEvent()
    {
        if(bosses == null)
            bosses = GameObject.FindGameObjectsWithTag("Boss");

        foreach (GameObject obj in bosses)
        {
            Debug.Log(obj.name);
            obj.SendMessage("Activate");
        }

        player = GameObject.FindGameObjectWithTag("Player").transform.GetChild(0).GetComponent<PlayerMove>();
        player.SetCanMoveTrue();
    }

    public void AppearAnimation()
    {
        bosses = GameObject.FindGameObjectsWithTag("Boss");

        foreach (GameObject obj in bosses)
        {
            obj.GetComponent<Animator>().SetTrigger("Appear");
        }
    }

    public void OnKilledBoss()
    {
        player.GetComponentInParent<PlayerTime>().EndGame(GameOverType.DefeatedBoss);
    }

    public void AssignStoryProgress()
    {
        Flowchart fc = GetComponent<Flowchart>();
        fc.SetIntegerVariable("StoryProgress", SaveData.gameData.StoryProgress);

        fc.SetIntegerVariable("ResetCount", SaveData.gameData.ResetCount);
    }

    public void CheckSkipping(bool startEvent)
    {
        Flowchart fc = GetComponent<Flowchart>();
        // floorReached means this stage is the one in progress and this floor has been reached
        // before.
        bool stageCleared = StageSetter.StageNumber < SaveData.gameData.StageProgress.x;
        // With progress (2, 3) on stage 2, floor 4 counts as reached because 3 > 3 is false, while
        // floor 5 does not.
        bool floorReached = StageSetter.StageNumber == SaveData.gameData.StageProgress.x
            && !(StageManager.FloorNumber - 1 > SaveData.gameData.StageProgress.y);
        // Start events skip for cleared stages or reached floors and otherwise leave Skip as it
        // is. Other events skip only for cleared stages and reset Skip to false.
        if (startEvent) {
            if(SaveData.settings.StorySkip && (stageCleared || floorReached))
                fc.SetBooleanVariable("Skip", true);
        }else {
            if (SaveData.settings.StorySkip && stageCleared)
                fc.SetBooleanVariable("Skip", true);
            else
                fc.SetBooleanVariable("Skip", false);
        }
    }

    public void SetStoryProgressByFlow(int progress)
    {
        SetStoryProgress(progress);
    }

    public static void SetStoryProgress(int progress)
    {
        // Progress only rises; a lower or equal value is ignored and nothing is saved.
        if(SaveData.gameData.StoryProgress < progress)
        {
            if(progress - SaveData.gameData.StoryProgress > 1)
                Debug.Log("ストーリー進行度を飛ばしてる");
            SaveData.gameData.StoryProgress = progress;
            SaveData.Save();
        }
    }
}
