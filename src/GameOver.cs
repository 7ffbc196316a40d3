/*
 * Counts time from its first update: at 1 s it starts SME's end-stage effect and at 3.1 s it
 * enables the result camera, with progress making each step fire once.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    [SerializeField]
    SceneMoveEffect SME;
    [SerializeField]
    GameObject ResultUiCamera;
    float time;

    int progress;

    void Update()
    {
        time += Time.deltaTime;

        if(time > 1 && progress < 1){
            SME.EndStageEffect();
            progress = 1;
        }

        if(time > 3.1 && progress < 2){
            progress = 2;
            ResultUiCamera.SetActive(true);
        }
    }
}
