/*
 * Steps the in-stage tutorial through Texts using a counter kept in gameData.StageTutorial. Steps
 * 0 and 2 show at a stage start. After a box has shown for 10 s it hides, and an odd step then
 * waits until the enemy count reaches 0 before showing. At step 4 it hides the box, unsubscribes
 * from the stage-start event and destroys its object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageTutorial : MonoBehaviour
{
    private int CurrentTutorial = -1;
    [SerializeField] TutorialTextBox TTB;
    [SerializeField] EnemyManager EE;
    [SerializeField] StageManager SM;
    private float time;
    [SerializeField] string[] Texts;
    bool observeEnemyAmount = true;
    float startObderveCount;

    private IEnumerator Start()
    {
        CurrentTutorial = SaveData.gameData.StageTutorial;
        // Start runs as a coroutine, so the first call and the subscription wait one frame after
        // the saved step is read.
        yield return null;
        OnStageStart();
        SM.unityEvent.AddListener(OnStageStart);
    }

    public void OnStageStart()
    {
        // Example: with saved step 1, a stage start hides the box and leaves enemy watching on, so
        // Texts[1] shows once the enemies are cleared and the step becomes 2.
        switch (CurrentTutorial)
        {
            case 0:
                //操作について
                observeEnemyAmount = false;
                Show();
                break;

            case 2:
                //アクティブスキル
                observeEnemyAmount = false;
                Show();
                break;

            case 4:
                TTB.HideBox();
                Destroy();
                break;

            default:
                TTB.HideBox();
                break;
        }
    }

    private void Show()
    {
        if (CurrentTutorial == 4)
        {
            Destroy();
            return;
        }
        TTB.ShowBox(Texts[CurrentTutorial]);
        time = 10;
        CurrentTutorial++;
        // Only the in-memory progress changes; nothing is written to disk here.
        SaveData.gameData.StageTutorial = CurrentTutorial;
    }

    private void Destroy()
    {
        SM.unityEvent.RemoveListener(OnStageStart);
        Destroy(gameObject);
    }

    private void Update()
    {
        if(observeEnemyAmount && EE.EnemyAmount == 0)
        {
            Show();
            observeEnemyAmount = false;
        }

        if(time > 0)
        {
            time -= Time.deltaTime;
            if(time <= 0)
            {
                TTB.HideBox();
                // Watching the enemy count starts again only after a box hides, which holds the
                // next step back, and only for an odd step; even steps wait for a stage start.
                observeEnemyAmount = CurrentTutorial % 2 == 1;
            }
        }
    }
}
