/*
 * Treats remaining time as the player's HP. While the player can move, it drains each frame by
 * deltaTime × StageManager.timeScale × the stage's decrease rate; the bar is filled to match, and
 * a low-HP alert plays once. When HP runs out, EndGame freezes play and starts ToResultAnim. That
 * plays an animation for the end reason, switches cameras and passes the result to ResultManager.
 * Damage subtracts flat HP after a dodge roll against Mags["Avd"].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerTime : MonoBehaviour
{

    [SerializeField] private Image hpBar;

    [SerializeField] private Animator _animator;
    [SerializeField] private Animator CameraAnim;
    private int maxTime = 100;
    private float currentFloatTime;
    /// <summary>
    /// An integer counter trailing the float HP, dropping by one whenever the float falls a whole
    /// unit below it.
    /// </summary>
    private int currentTime;
    [SerializeField] private ResultManager RM;

    private PlayerMove PM;
    private DirectionSprite DS;

    [SerializeField] private AudioClip clip_damaged;
    [SerializeField] private AudioClip clip_alert;
    [SerializeField] private AudioClip clip_avoid;

    [SerializeField] private GameObject WarpNavi;

    private float alertHP;

    private float decreaseRate = 1;

    [SerializeField] private UnityEvent UpdateMethod;


    private GameOverType overType;

    private void Start()
    {
        DS = GetComponent<DirectionSprite>();
        PM = transform.GetChild(0).GetComponent<PlayerMove>();
        maxTime = SaveData.Parameter[1];
        var stageInfo = Resources.Load<StageInfos>("StageInfos").infos[StageSetter.StageNumber];

        decreaseRate = stageInfo.HPDecreaseRate;

        if (maxTime < stageInfo.RecommendedHP)
        {
            // When max HP is below the stage's recommended HP, the bar's container is shortened in
            // proportion; e.g. 80 of 100 gives width 0.8.
            hpBar.transform.parent.localScale = new Vector3(1f * maxTime / stageInfo.RecommendedHP, 1, 1);
        }

        currentFloatTime = maxTime;
        currentTime = maxTime;

        CheckAlertTime();
    }

    private void Update()
    {
        // Invoked before the canMove check, so its listeners run even while the drain is paused.
        UpdateMethod.Invoke();
        if (!PM.canMove) return;

        currentFloatTime -= Time.deltaTime * StageManager.timeScale * decreaseRate;

       
        if (currentFloatTime <= currentTime - 1)
        {
            currentTime--;
            
        }
        hpBar.fillAmount = currentFloatTime / maxTime;

        // Fires once, because Alert pushes the threshold to -100. If the threshold was never set,
        // it stays 0, so the alert comes at 0 HP.
        if (alertHP >= currentFloatTime)
        {
            Alert();
            
        }

        if (currentFloatTime < 0 || currentTime < 0)
        {
            hpBar.fillAmount = 0;
            GetComponent<CircleCollider2D>().enabled = false;
            EndGame(GameOverType.HpLimit);
            DamageEffeect();
            // Disabling stops further Update calls, so the ending runs once.
            enabled = false;
        }
    }

    private void Alert()
    {
        alertHP = -100;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip_alert);
    }

    private void CheckAlertTime()
    {
        // E.g. a rate of 2 alerts at 30 HP, but only if HP starts above that.
        if ((decreaseRate * 15) < currentFloatTime)
        {
            alertHP = decreaseRate * 15;
        }
    }

    /// <summary>
    /// Restores 15% of max HP, capped at maxTime; max 100 adds 15. The integer counter is raised
    /// with it.
    /// </summary>
    public void OnDestroyedAll()
    {
        currentFloatTime = Mathf.Clamp(currentFloatTime + maxTime * 0.15f, 0, maxTime);
        // Rounding up keeps the integer counter at or above the float, in step with the trailing
        // decrement in Update.
        currentTime = Mathf.CeilToInt(currentFloatTime);
        WarpNavi.SetActive(true);
    }

    public void EndGame(GameOverType gameOverType)
    {
        // A timeScale of 0 also makes Damage return early.
        StageManager.timeScale = 0;
        overType = gameOverType;
        
        // Undoes the spin slow-down so the waits in ToResultAnim run at normal speed.
        Time.timeScale = 1;
        decreaseRate = 0;
        PM.canMove = false;

        if (gameOverType != GameOverType.DefeatedBoss)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.Fadespeed = (-0.5f) * SaveData.settings.BGMVolume;
        }
        StartCoroutine(ToResultAnim());
    }

    private IEnumerator ToResultAnim()
    {

        // Other end types, such as DefeatedBoss, go straight to the camera switch.
        switch (overType)
        {
            case GameOverType.HpLimit:
                GetComponent<Animator>().enabled = false;
                PM.StopMoving();
                DS.ChangeFirstIndexAndSprite(8, 0);
                yield return new WaitForSeconds(2);
                break;
            
            case GameOverType.Escape:
                PM.StopMoving();
                DS.ChangeFirstIndexAndSprite(8, 5);
                GetComponent<Animator>().SetTrigger("Jump");
                yield return new WaitForSeconds(2);
                break;
        }

        var SM = Camera.main.GetComponent<SceneMoveEffect>();
        var ResultCamera = GameObject.FindGameObjectWithTag("ResultCamera").transform.GetChild(0).gameObject;
        SM.EndStageEffect();


        yield return new WaitForSeconds(1f);
        Camera.main.enabled = false;

        yield return new WaitForSeconds(1.1f);
        ResultCamera.SetActive(true);

        RM.Result(overType);
    }

    public void Damage( int damage)
    {
        if (StageManager.timeScale == 0) return;


        if (Random.value < PlayerMove.Mags["Avd"])
        {

            _animator.SetTrigger("Avoid");
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip_avoid);
            return;
        }

        // Damage after DEF_Plus is at least 1; e.g. 5 against DEF_Plus 7 still costs 1.
        damage = Mathf.Clamp(damage - SaveData.gameData.equipingPSkill.DEF_Plus, 1, 10000);

        currentFloatTime -= damage;
        // Both values drop together so the integer counter stays in step.
        currentTime -= damage;
        if(damage > 0)DamageEffeect();
        return;
    }

    private void DamageEffeect()
    {
        CameraAnim.SetTrigger("Damaged");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip_damaged);
    }



}
