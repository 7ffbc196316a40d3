/*
 * Shows a dialog built from the "Dialog" prefab in Resources, with a message and up to three
 * buttons. A DialogInfo bundles the message, the button labels, whether to freeze game time, and a
 * target object and method name for the yes/no case. ShowDialog keeps that info in static state
 * and sets Time.timeScale. It then either instantiates the prefab once and caches its Text
 * components, or reuses the cached object. Either way, SetDialog fills in the text, switches
 * buttons on or off, and shows the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogInfo
{
    public DialogType type;
    public string text;
    public string[] buttonText;
    public bool SetTimeScaleZero;
    public GameObject MethodObj;
    public string MethodName;

    public DialogInfo(DialogType _type, string _text, string[] _buttonTexts, bool _setTimescaleZero, GameObject _methodObj, string _methodName)
    {
        type = _type;
        text = _text;
        buttonText = _buttonTexts;
        SetTimeScaleZero = _setTimescaleZero;
        MethodObj = _methodObj;
        MethodName = _methodName;
    }
}

public class DialogSetter : MonoBehaviour
{
    public static GameObject DialogObj;
    public static Text text;
    public static Text[] ButtonTexts;

    public static DialogInfo dialogInfo;

    public static void ShowDialog(DialogInfo _dialogInfo)
    {
        dialogInfo = _dialogInfo;

        // The value is set to 0 or 1 every time, so showing a dialog without the freeze flag also
        // resumes time that an earlier dialog paused.
        Time.timeScale = dialogInfo.SetTimeScaleZero ? 0 : 1;

        if (DialogObj == null)
        {
            InstantiateDialog();
        }
        else
        {
            SetDialog();
        }
    }

    public static void InstantiateDialog()
    {
        DialogObj = Instantiate(Resources.Load<GameObject>("Dialog"));
        // Child 0 of the prefab is the panel. Its child 1 holds the message, and children 2 to 4
        // are buttons whose first child carries the label; these map to ButtonTexts[0..2].
        text = DialogObj.transform.GetChild(0).GetChild(1).GetComponent<Text>();

        ButtonTexts = new Text[3];
        for (int i = 2; i < 5; i++)
        {
            ButtonTexts[i - 2] = DialogObj.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<Text>();
        }

        SetDialog();
    }

    public static void SetDialog()
    {
        text.text = dialogInfo.text;

        // YesNo shows the first two buttons, labelled buttonText[0] and [1], and hides the third.
        // Any other type hides all buttons and then shows only the third, labelled buttonText[2],
        // so buttonText needs three entries in that case.
        if(dialogInfo.type == DialogType.YesNo)
        {
            for (int i = 0; i < 2; i++)
            {
                ButtonTexts[i].text = dialogInfo.buttonText[i];
                ButtonTexts[i].transform.parent.gameObject.SetActive(true);
            }
            ButtonTexts[2].transform.parent.gameObject.SetActive(false);
            // The target object and method name are handed to the prefab's DialogBox component.
            DialogObj.GetComponent<DialogBox>().SetMethod(dialogInfo.MethodObj, dialogInfo.MethodName);
        }
        else
        {
            foreach (var buttons in ButtonTexts)
            {
                buttons.transform.parent.gameObject.SetActive(false);
            }
            ButtonTexts[2].transform.parent.gameObject.SetActive(true);
            ButtonTexts[2].text = dialogInfo.buttonText[2];
        }

        DialogObj.SetActive(true);
    }
}
