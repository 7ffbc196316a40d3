/*
 * Pop-up box that scales its first child in on enable and out on close, running on unscaled time.
 * While it is open, WarpPoint.warpTimeScale is held at 0; closing restores it and Time.timeScale
 * to 1, then deactivates the box. SetMethod stores the target that OnButton calls by name.
 */
using UnityEngine;

public class DialogBox : MonoBehaviour {

    int sizeSpeed;
    float time = 0f;

    Transform back;

    GameObject MethodObj;
    string MethodName;

    public void SetMethod(GameObject obj,string method)
    {
        MethodObj = obj;
        MethodName = method;
    }

	void OnEnable () {
        time = 0f;
        sizeSpeed = 1;

        WarpPoint.warpTimeScale = 0;
	}
	
	void Start () {
        back = transform.GetChild(0);
	}

    public void OnButton()
    {
        AudioManager.Instance.PlayCommonSE(0);
        // EndGame is the one target sent an argument, GameOverType.Escape. HideBox(false) skips
        // the close sound because effect 0 has already played.
        if (MethodName == "EndGame")
            MethodObj.SendMessage(MethodName, GameOverType.Escape);
        else
            MethodObj.SendMessage(MethodName);
        HideBox(false);
    }

    /// <summary>
    /// 引数はSEの有無
    /// </summary>
    /// <param name="SE"></param>
    public void HideBox(bool SE = true)
    {
        if (SE)
            AudioManager.Instance.PlayCommonSE(1);

        time = 0.5f;
        sizeSpeed = -1;
    }
	
	// Update is called once per frame
	void Update () {
        if (sizeSpeed != 0)
        {
            // time runs between 0 and 0.5 at double speed, so opening or closing takes 0.25 s, and
            // EaseInOut gets time * 2, an input from 0 to 1.
            time += sizeSpeed * Time.unscaledDeltaTime * 2;

            back.localScale = Vector3.one * EaseCalc.EaseInOut(time * 2);

            if (time > 0.5f)
            { back.localScale = Vector3.one; sizeSpeed = 0; }
            if (time < 0f)
            { back.localScale = Vector3.zero; sizeSpeed = 0; Time.timeScale = 1f; WarpPoint.warpTimeScale = 1; this.gameObject.SetActive(false); }
        }
	}
}
