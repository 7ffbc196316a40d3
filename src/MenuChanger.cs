/*
 * Switches between five menu canvases, enabling only the one at index and showing its label.
 * StartLoad only records the choice, fires the Load animation trigger and plays a sound; the
 * switch itself happens when ChangeMenu next runs, as it does once at Awake, which also starts the
 * menu music.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuChanger : MonoBehaviour
{
    string[] MenuName = new string[] { "ダンジョン", "強化・装備", "探索", "Practice", "設定" };
    [SerializeField] Canvas[] canvases;
    [SerializeField] Text LabelText;
    int index = 0;

    [SerializeField] Animator animator;
    [SerializeField] AudioClip BGMClip;

    private void Awake()
    {
        ChangeMenu();
        AudioManager.Instance.PlayBGM(BGMClip);
    }

    public void StartLoad(int i)
    {
        index = i;
        animator.SetTrigger("Load");
        AudioManager.Instance.PlayCommonSE(0);
    }


    public void ChangeMenu()
    {
        LabelText.text = MenuName[index];
        // The bound 5 matches the five labels, so canvases needs at least five entries.
        for (int i = 0; i < 5; i++)
        {
            if (i == index)
            {
                canvases[i].enabled = true;
            }
            else
            {
                canvases[i].enabled = false;
            }
        }
    }
}
