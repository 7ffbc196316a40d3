/*
 * Runs the player's spin-and-dash cycle through UpdateMathod, which is called from outside. In
 * state Slow the player spins, feeding degrees to ChargeAttack and slowing time while the mouse is
 * held. Releasing the button moves to state 1, which for one call starts a dash along
 * AngleCorrector's direction and then switches to burst. Burst lasts until release or until speed
 * drops, when StopMoving returns to Slow. The static Mags holds passive-skill multipliers read by
 * other classes and rebuilt by UpdateMags.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    private Transform trans;
    [SerializeField] private BoxCollider2D BC2;
    [SerializeField] private TrailRenderer TR;
    [SerializeField] private Rigidbody2D rb2;
    [SerializeField] private ParryCircle PC;
    [SerializeField] private GameObject SwordObj;

    /// <summary>
    /// Degrees of spin per second in state Slow.
    /// </summary>
    public float RotateSpeed = 360;
    public float MoveSpped = 3;
    public bool canMove = true;

    /// <summary>
    /// Input is ignored until this reaches 1.
    /// </summary>
    private float sinceStart;

    public int motionState;

    /// <summary>The motionState of spinning and charging, when time slows.</summary>
    public static class MotionState
    {
        public const int Slow = 0;
    }

    /// <summary>The motionState of the dash.</summary>
    public static class DashState
    {
        public const int burst = 2;
    }

    public Color[] chargeTrailColor;

    private GameObject parent;

    public int penetratableEnemyNum;

    private DirectionSprite DS;
    private AngleCorrector AC;
    private ChargeAttack CA;

    [SerializeField]private Animator animator;

    /// <summary>
    /// Holds the velocity frozen while canMove is false so it can be restored afterward.
    /// </summary>
    private Vector2 VecKeeper;

    private Vector2 KnockBackVec;

    /// <summary>
    /// The position in this list is the skill index, 0 to 10; UpdateMags checks index 11 before
    /// using the list.
    /// </summary>
    List<string> keysList = new List<string>() {
        "Knock", "Pnt", "Pry", "Lrg", "Avd", "Fire", "Mac", "Light", "Coin", "EXP", "Unkill"
    };

    /// <summary>
    /// "Pry" and "Lrg" are missing here but are added when UpdateMags writes every key in keysList.
    /// </summary>
    public static Dictionary<string, float> Mags = new Dictionary<string, float>()
    {
        {"Knock",1 },
        {"Pnt",0 },
        {"Avd",0 },
        {"Fire" ,1 },
        {"Mac",1 },
        {"Light",1 },
        {"Coin",1 },
        {"EXP",1 },
        {"Unkill",0 }

    };

    [SerializeField] private AudioClip clip;

    private void Awake()
    {
        trans = transform;
        DS = trans.root.GetComponent<DirectionSprite>();
        AC = GetComponent<AngleCorrector>();
        parent = transform.root.gameObject;
        CA = GetComponent<ChargeAttack>();
    }

    private void Start()
    {
        UpdateMags();
    }

    public void OnStageStart()
    {
        StopMoving();
        CA.ResetRotatedAngle();
        trans.root.position = Vector2.zero;
        trans.rotation = Quaternion.Euler(Vector3.zero);
        motionState = MotionState.Slow;
        // -0.5 gives 1.5 s before input is read; below floor 2, 0.5 gives 0.5 s.
        sinceStart = -0.5f;
        VecKeeper = Vector2.zero;
        canMove = true;

        if(StageManager.FloorNumber < 2)
        {
            sinceStart = 0.5f;
        }
    }

    public void SetCanMoveTrue()
    {
        canMove = true;
    }

    public void UpdateMathod()
    {
        if (!enabled || !gameObject.activeSelf) return;
        
        if (!canMove)
        {
            if (rb2.velocity.sqrMagnitude > 0)
            {
                VecKeeper = rb2.velocity;
                rb2.velocity = Vector2.zero;
            }
            return;
        }

        // Restores the frozen velocity once movement is allowed again.
        if(VecKeeper.sqrMagnitude > 0)
        {
            rb2.velocity = VecKeeper;
            VecKeeper = Vector2.zero;
        }
        

        if (sinceStart < 1)
        {
            sinceStart += Time.deltaTime;
            
            return;
        }

        // State 3 is skipped on release, and StopMoving never overwrites it.
        if (Input.GetMouseButtonUp(0) && motionState != 3)
        {

            if (motionState == MotionState.Slow)
            {
                BC2.enabled = true;
                motionState = 1;
            }
            else if (motionState == DashState.burst)
            {
                StopMoving();
            }
        }

        if (motionState == MotionState.Slow)
        {
            if (Input.GetMouseButton(0))
            {
                // Lowers timeScale by the already-scaled deltaTime each frame until it settles at
                // 0.5.
                if (Time.timeScale > 0.5f) Time.timeScale -= Time.deltaTime;
                else Time.timeScale = 0.5f;
                
            }

            if (KnockBackVec.sqrMagnitude > 0)
            {
                rb2.velocity = KnockBackVec;
                // The knockback decays by a factor of 7 × deltaTime per frame and is only applied
                // while spinning.
                KnockBackVec -= KnockBackVec * Time.deltaTime * 7;
            }

            var rotation = new Vector3(0, 0, RotateSpeed * Time.deltaTime);

            // Each frame's spin in degrees also builds up charge.
            CA.ChangeRotatedAngle(rotation.z);
            var qua = Quaternion.Euler(trans.rotation.eulerAngles + rotation);

            trans.rotation = qua;
        }
        else if (motionState == 1)
        {

            // State 1 lasts for one call: it sets up the dash, then moves to burst.
            DS.ChangeSpriteByAngle(Mathf.Repeat(trans.rotation.eulerAngles.z - 90, 360), 2);
            animator.SetBool("Move", true);
            KnockBackVec = Vector2.zero;
            penetratableEnemyNum = (int)Mags["Pnt"];
            Time.timeScale = 1;
            // Must run before lastChargeLevel is read below, because the reset is what copies the
            // current level into it.
            CA.ResetRotatedAngle();
            // CheckAngle may also rotate the transform to the corrected angle.
            rb2.velocity = AC.CheckAngle() * MoveSpped;

            var lastChargeLevel = CA.lastChargeLevel;
            if(lastChargeLevel>0) PC.Parry();

            
            // chargeTrailColor needs lastChargeLevel + 2 entries, i.e. 5 at charge level 3.
            TR.startColor = chargeTrailColor[lastChargeLevel+1];
            TR.endColor = chargeTrailColor[lastChargeLevel];

            motionState = DashState.burst;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
        }

        else
        {
            // The 0.1 margin ends the dash once speed falls just below MoveSpped; e.g. at 3 it
            // stops when the squared speed is under 8.9, unless knockback is pending.
            if (rb2.velocity.sqrMagnitude + 0.1f < MoveSpped * MoveSpped && KnockBackVec == Vector2.zero)
            {
                
                StopMoving();
            }


        }
    }

    public void StopMoving()
    {
        animator.SetBool("Move", false);
        BC2.enabled = false;
        rb2.velocity = Vector2.zero;
        if(motionState != 3)motionState = MotionState.Slow;
        penetratableEnemyNum = 0;
    }

    public void KnockBack(Vector3 position)
    {
        rb2.velocity = Vector2.zero;
        // The knockback speed is 10, pointing away from position.
        KnockBackVec = (trans.position - position).normalized * 10;
        
    }


    /// <summary>
    /// Resets every multiplier, the parry radius and the sword scale, then applies up to two
    /// equipped passive skills.
    /// </summary>
    public void UpdateMags()
    {
        foreach (string key in keysList)
        {
            if (key == "Avd" || key == "Pnt")
            {
                Mags[key] = 0;
            }
            else
            {
                Mags[key] = 1;
            }
        }

        PC.radius = 0;

        SwordObj.transform.localScale = new Vector2(0.46f, 0.8f);

        if (SaveData.gameData.equipingPSkill == null) return;

        var equipData = SaveData.gameData.equipingPSkill.datas;
        // Skill index 11 in slot 0 means nothing is equipped, so the defaults stay.
        if (equipData[0].skillIndex == 11) return;

        for (int i = 0; i < 2; i++)
        {
            ChangeMag(equipData[i].skillIndex, keysList[equipData[i].skillIndex], equipData[i].level);

            // Slot 0 is always applied first; slot 1 is skipped when it holds index 11.
            if (equipData[1].skillIndex == 11) break;
        }
    }

    private void ChangeMag(int index, string key, int level)
    {
        var sO = Resources.Load<PlayerPassiveSkill>("PSkills");
        // level counts from 1, so level 1 reads mag[0].
        var mag = sO.skillList[index].mag[level - 1];
        switch (key)
        {
            case "Pnt":
                Mags[key] = level;
                break;

            case "Avd":
                // E.g. level 3 gives a 0.3 chance to dodge in PlayerTime.Damage.
                Mags[key] = 0.1f * level;
                break;

            case "Pry":
                PC.radius = 0.1f * mag;
                PC.transform.localScale = Vector3.one * mag * 0.1f;
                break;

            case "Lrg":
                SwordObj.transform.localScale = new Vector2(0.46f * mag, 0.8f);
                break;

            default:
                // mag counts percent; e.g. 20 gives a multiplier of 1.2.
                Mags[key] = 1 + 0.01f * mag;
                break;
        }
    }

    public void ChangeCanMove(bool t)
    {
        canMove = t;
    }

    public int ReturnChargeLevel()
    {
        return CA.lastChargeLevel;
    }
}
