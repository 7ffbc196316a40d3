/*
 * Animates a circular scene transition and a slow-motion tint through three float properties of a
 * material. StartStageEffect grows the circle from 0 to 1, and EndStageEffect shrinks it from 0.99
 * to 0, each at 1.5 per second. When the circle stops while a scene name is set, that scene loads
 * 0.5 s later. Outside the menu, it also sets the slow value each frame from the player's motion
 * state and the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMoveEffect : MonoBehaviour
{
    readonly int SizeHash = Shader.PropertyToID("_CircleSize");
    readonly int SlowHash = Shader.PropertyToID("_SlowCircle");
    readonly int WhiteHash = Shader.PropertyToID("_WhiteAlpha");

    [SerializeField] Material mat;
    private float circleSize;
    private float CircleSpeed;

    string sceneName;

    [SerializeField] bool IsMenu;

    PlayerMove PM;

    private void Start()
    {
        // Every effect starts at 0, and then the opening grow begins.
        mat.SetFloat(SizeHash, 0);
        mat.SetFloat(SlowHash, 0);
        mat.SetFloat(WhiteHash, 0);
        StartStageEffect();

        if (IsMenu)
        {
            return;
        }

        PM = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerMove>();
    }

    public void StartStageEffect()
    {
        CircleSpeed = 1.5f;
        circleSize = 0f;
    }

    public void EndStageEffect(string _sceneName = null)
    {
        CircleSpeed = -1.5f;
        circleSize = 0.99f;
        sceneName = _sceneName;
        if(_sceneName != null && _sceneName.Equals("Menu"))
        {
            AudioManager.Instance.Filter_SetActive(false);
            AudioManager.Instance.Fadespeed = -1 * SaveData.settings.BGMVolume;
        }
    }

    private void Update()
    {
        if (CircleSpeed != 0)
        {
            circleSize += Time.deltaTime * CircleSpeed;
            // Reaching either end clamps the size to 0..1 and stops the animation. For example,
            // shrinking from 0.99 at 1.5 per second ends in about 0.66 s.
            if (circleSize <= 0f || circleSize >= 1f)
            {
                circleSize = Mathf.Clamp01(circleSize);
                CircleSpeed = 0f;
                if (!string.IsNullOrEmpty(sceneName))
                {
                    StartCoroutine(MoveScene());
                }
            }
            mat.SetFloat(SizeHash, circleSize);
        }

        // PM is looked up only outside the menu, so the menu has to return here before PM is read.
        // A zero time scale also skips the rest.
        if(IsMenu || Time.timeScale == 0)
        {
            return; //メニューでは動かないから
        }

        float t = 0;
        if(PM.motionState == PlayerMove.MotionState.Slow)
        {
            // Clamp01 only floors this at 0, so the value is 20 times how far the time scale is
            // below 0.8. For example, 0.78 gives 0.4 and 0.5 gives 6, while 0.8 or above gives 0.
            t = Mathf.Clamp01(0.8f - Time.timeScale) * 20;
        }

        mat.SetFloat(SlowHash, t);
    }

    /// <summary>
    /// Loads the scene after the same 0.5 s delay, without running the circle.
    /// </summary>
    public void MoveSceneWithoutEffect(string _sceneName)
    {
        sceneName = _sceneName;
        StartCoroutine(MoveScene());
    }

    IEnumerator MoveScene()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(sceneName);
    }
}
