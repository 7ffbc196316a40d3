/*
 * Stage select screen: Start shows the buttons for stages reached so far, with progress fills from
 * the save data, and scrolls the list to the newest stage. Choosing a stage reveals its image
 * while the previous one retracts, both eased in Update. StartStage sets the static floor and
 * stage values, loads the stage scene in the background held back from activation, and shows a
 * tutorial canvas; the scene is released either by LoadScene or by ShowTutorial after a delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class StageSelectCanvas : MonoBehaviour
{
    [SerializeField] int NowIndex = -1, OldIndex = -1;

    [SerializeField] Button[] StageButtons;
    [SerializeField] RectTransform StageParent;

    Image[] images=new Image[8];
    Image[] progressImages = new Image[8];

    [SerializeField] SceneMoveEffect SME;

    [SerializeField] Canvas[] TutorialCanvas;


    /// <summary>
    /// Both arrays are indexed by the StageIndex given to StartStage, e.g. 4 starts at floor 12
    /// with 10 floors.
    /// </summary>
    int[] StartFloorNumbers = new int[] { 0, 1, 4, 8, 12, 18, 24,32,1};
    int[] FloorAmounts = new int[] { 0, 5, 5, 5, 10, 10, 10,3,34 };


    [SerializeField] Text[] flavorTexts;

    public float AnimationTime;
    float increaseTime, decreaseTime;

    bool Started = false;

    

    private void Start()
    {
        for (int i = 0; i < StageButtons.Length; i++)
        {
            // Child 0 is the image revealed on selection and child 3 is the progress fill.
            images[i] = StageButtons[i].transform.GetChild(0).GetComponent<Image>();

            progressImages[i] = StageButtons[i].transform.GetChild(3).GetComponent<Image>();
        }

        int StageProgress = SaveData.gameData.StageProgress.x;

        for (int i = 0; i < StageProgress-1; i++)
        {
            progressImages[i].fillAmount = 0;
        }
        // y of 5 is shown with the same fill as y of 4, while lower values lose 0.15789473 each,
        // e.g. 2 gives about 0.684.
        if (SaveData.gameData.StageProgress.y == 5) progressImages[StageProgress - 1].fillAmount = 0.36842108f;
        else
        {
            progressImages[StageProgress - 1].fillAmount = 1 - 0.15789473f * SaveData.gameData.StageProgress.y;
        }

        // Buttons from index StageProgress up are hidden, e.g. progress 3 leaves the first three.
        for (int i = StageButtons.Length-1; i >= StageProgress; i--)
        {
            StageButtons[i].gameObject.SetActive(false);
        }

        // Moves the list 135 units per stage reached, e.g. progress 3 gives y 50.
        StageParent.localPosition = new Vector2(0, 320 - 135 * (StageProgress - 1));
    }

    void Update()
    { 

        if (decreaseTime > 0 && decreaseTime <= 1 && OldIndex >= 0)
        {
            decreaseTime = Mathf.Clamp01(decreaseTime - Time.deltaTime * AnimationTime);
            // Eased with t * t * (3 - 2t), so the fill slows at both ends.
            images[OldIndex].fillAmount = decreaseTime * decreaseTime * (3-(2*decreaseTime));
        }

        if (increaseTime > 0 && increaseTime < 1)
        {
            increaseTime = Mathf.Clamp01(increaseTime + Time.deltaTime * AnimationTime);
            images[NowIndex].fillAmount = increaseTime * increaseTime * (3 - (2 * increaseTime));
        }
    }

    //画像を引っ込めたり出したり

    public void OnStageSelected(int StageIndex)
    {
        if (Started)
        {
            return;
        }

        // Any image still retracting is cut to zero so only one image retracts at a time.
        if (OldIndex >= 0) images[OldIndex].fillAmount = 0;

        OldIndex = NowIndex;
        // Buttons pass a 1-based stage number.
        NowIndex = StageIndex - 1;
        // The retract starts from however far the reveal had got.
        decreaseTime = increaseTime;
        increaseTime = 0.01f;

        // The revealed image catches clicks; StartStage disables its Button afterwards.
        images[NowIndex].raycastTarget = true;
        StageButtons[NowIndex].interactable = false;

        if (OldIndex >= 0)
        {
            images[OldIndex].raycastTarget = false;
            StageButtons[OldIndex].interactable = true;
        }
        
        AudioManager.Instance.PlayCommonSE(0);
    }


    AsyncOperation asyncOperation;
    public void StartStage(int StageIndex)
    {
        Started = true;

        images[NowIndex].GetComponent<Button>().interactable = false;

        StageManager.FloorNumber = StartFloorNumbers[StageIndex];
        StageManager.remainedFloor = FloorAmounts[StageIndex];
        StageSetter.StageNumber = StageIndex;

        AudioManager.Instance.PlayCommonSE(0);
        AudioManager.Instance.Fadespeed = -1 * SaveData.settings.BGMVolume;

        // The first tutorial canvas waits for LoadScene, while index 2 releases the scene by
        // itself.
        if(SaveData.gameData.StageTutorial==0) StartCoroutine(ShowTutorial(0));
        else
        StartCoroutine(ShowTutorial(2));

        var info = Resources.Load<StageInfos>("StageInfos").infos[StageIndex];

        flavorTexts[0].text = info.name;
        flavorTexts[1].text = info.flavorText;

        asyncOperation = SceneManager.LoadSceneAsync("ForestStage1");
        // The scene loads but does not activate until LoadScene or ShowTutorial allows it.
        asyncOperation.allowSceneActivation = false;
    }

    public void ChangeTutorialCanvas(bool First)
    {
        TutorialCanvas[0].enabled = First;
        TutorialCanvas[1].enabled = !First;
        
    }

    public void LoadScene()
    {
        TutorialCanvas[1].enabled = false;
        asyncOperation.allowSceneActivation = true;
    }

    IEnumerator ShowTutorial(int index)
    {
        SME.EndStageEffect();
        yield return new WaitForSeconds(1.5f);
        TutorialCanvas[index].enabled = true;

        yield return new WaitForSeconds(1);

        // Only the short canvas releases the scene here, one second after it appears.
        if (index == 2)
        {
            asyncOperation.allowSceneActivation = true;
        }

    }

}
