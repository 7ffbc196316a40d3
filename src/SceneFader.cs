/*
 * Runs the title screen. On start it sends the player to Opening or Tutorial while story progress
 * is 0 or 1; otherwise it fades its own white image out over about two seconds. Once that fade
 * ends, TapToStart starts a one-second fade of a black cover and an audio fade, after which it
 * loads Menu and turns itself off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour
{
    float FadeAmount;
    Image image;

    [SerializeField] Image titleImage;
    bool FadeDark;
    [SerializeField] bool isOpening;
    [SerializeField] Image BlackCover;

    [SerializeField] Sprite title;

    void Start()
    {
        int storyProg = SaveData.gameData.StoryProgress;
        // With isOpening set, progress 0 falls through to the fade instead of loading Opening.
        // Progress 1 loads Tutorial either way.
        if (storyProg == 0 && !isOpening)
        {
            SceneManager.LoadScene("Opening");
        }
        else if(storyProg == 1)
        {
            SceneManager.LoadScene("Tutorial");
        }
        else
        {
            image = GetComponent<Image>();
            if (storyProg < 3 && !isOpening)
            {
                // Below progress 3, the title image gets the serialized title sprite.
                titleImage.sprite = title;
            }
            FadeAmount = 1f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(FadeDark)
        {
            BlackCover.color = Color.black * EaseCalc.EaseInOut(FadeAmount);
            FadeAmount += Time.deltaTime;
            if(FadeAmount > 1f)
            {
                LoadScene();
                enabled = false;
            }
        }
        else if(FadeAmount > 0f)
        {
            FadeAmount -= Time.deltaTime / 2f;
            image.color = Color.white * EaseCalc.EaseInOut(FadeAmount);
        }
    }

    void LoadScene()
    {
        SceneManager.LoadScene("Menu");
    }

    public void TapToStart()
    {
        // Taps are ignored until the white fade has reached 0. The dark fade then counts
        // FadeAmount up from where the white fade stopped, at or just under 0.
        if(FadeAmount <= 0f)
        {
            FadeDark = true;
            AudioManager.Instance.Fadespeed = -1f;
        }
    }
}
