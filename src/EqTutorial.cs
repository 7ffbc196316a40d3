/*
 * Runs a Fungus-led tutorial that is kept only while StoryProgress is 2. NextMask moves a
 * highlight mask through masktarget and maskSize in order and can wait for a tap. Proceed then
 * clicks the matching entry of buttons, steps Progress, reports it to the flowchart as
 * TutorialProgress and hides the mask. SetDialogBox restyles the dialog text and starts a
 * one-second wait, after which Update shows the text frame and pins the text to RT's size.
 */
using UnityEngine;
using Fungus;
using UnityEngine.UI;
using UnityEngine.Animations;

public class EqTutorial : MonoBehaviour {

    [SerializeField]
    Flowchart FC;

	void Start () {
        if(SaveData.gameData.StoryProgress != 2)
            Destroy(this.gameObject);
	}

    [SerializeField]
    PositionConstraint PC;
    [SerializeField]
    Canvas TF;//TF = TextFrame
    [SerializeField]
    RectTransform RT;
    [SerializeField]
    Image panel;
    [SerializeField]
    Text NameText;

    [SerializeField]
    Color TextBlack;

    public void SetDialogBox()
    {
        panel.enabled = false;
        NameText.enabled = false;

        Text text = PC.GetComponent<Text>();
        text.color = TextBlack;
        text.fontSize = 26;

        waitSeconds = 0f;
    }


    /// <summary>
    /// Starts at 10 so that Update does nothing until SetDialogBox sets it to 0.
    /// </summary>
    float waitSeconds = 10f;
    public void Update()
    {
        if(waitSeconds < 1f) {
            waitSeconds += Time.deltaTime;
            if(waitSeconds >= 1f) {
                TF.enabled = true;
                PC.GetComponent<RectTransform>().sizeDelta = RT.sizeDelta;
                PC.constraintActive = true;
            }
        }
    }

    [SerializeField]
    UnityEngine.UI.Button[] buttons;

    int Progress;

    [SerializeField]
    RectTransform Mask;
    [SerializeField]
    Text tapText;
    [SerializeField]
    Image tapImage;
    bool waitTap;

    public void Proceed()
    {
        // Taps count only after NextMask(true); otherwise Proceed does nothing.
        if (!waitTap)
            return;

        buttons[Progress].onClick.Invoke();

        Progress++;
        FC.SetIntegerVariable("TutorialProgress",Progress);
        HideMask();

        waitTap = false;
    }

    [SerializeField]
    RectTransform[] masktarget;
    [SerializeField]
    Vector3[] maskSize;
    int maskNum = 0;
    public void NextMask(bool NeedTap)
    {
        Mask.position = masktarget[maskNum].position;
        Mask.localScale = maskSize[maskNum];
        
        if(NeedTap)
        {
            tapText.enabled = true;
            tapImage.enabled = true;
        }

        waitTap = NeedTap;
        maskNum++;
    }

    public void HideMask()
    {
        Mask.localScale = Vector3.zero;
        tapText.enabled = false;
        tapImage.enabled = false;
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }
}
