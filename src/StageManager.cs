/*
 * Runs floor changes inside a stage. The static FloorNumber and remainedFloor are shared with the
 * stage select, warp point and result code. OnMoveFloor starts a two-second sequence in Update:
 * after one second the floor goes up and Initialize resets the floor; after two the stage-start
 * effect plays and the last floor runs the stage's Fungus block. OnKilledAllEnemy flashes the
 * shader white, and for a boss slows time and runs KillBossEffect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageManager : MonoBehaviour
{
    [SerializeField] PoolParent[] PPs=new PoolParent[3];

    public static int FloorNumber = 1;
    public static int remainedFloor = 5;

    public UnityEvent unityEvent;

    [SerializeField] SceneMoveEffect SME;
    [SerializeField] PlayerMove PM;

    [SerializeField] EquipmentManager EM;

    [SerializeField] Text FloorText;

    [SerializeField] Fungus.Flowchart FC;

    [SerializeField] Material material;

    public int EditorFloorNumber;

    private void Start()
    {
        FloorNumber = 1;
        
        if(EditorFloorNumber>0)
        {
            FloorNumber = EditorFloorNumber;
            // A positive EditorFloorNumber starts at that floor and removes the skipped floors,
            // e.g. 3 takes 2 off remainedFloor.
            remainedFloor -= EditorFloorNumber - 1;
        }
        FC = GameObject.FindGameObjectWithTag("Event").transform.GetChild(0).GetComponent<Fungus.Flowchart>();
        Initialize();
    }
    bool nowMovingFloor;
    float MoveTime;
    bool initialized = false;

    private int _white = Shader.PropertyToID("_WhiteAlpha");

    private void Update()
    {
        // White falls from 0.5 to 0, so the shader value falls from 1 to 0.
        if (White > 0)
        {
            White -= Time.deltaTime;
            material.SetFloat(_white, White * 2);
        }

        if (nowMovingFloor)
        {
            MoveTime += Time.deltaTime;
            // Initialized keeps the floor change to one frame while MoveTime runs from 1 to 2.
            if (MoveTime >= 1 && !initialized)
            {
                UpFloor();
                initialized = true;
              Initialize();
            }
            if (initialized && MoveTime >= 2)
            {
                SME.StartStageEffect();

                // One floor left means the boss floor, where the stage's Fungus block takes over
                // and the player is held still.
                if (remainedFloor == 1)
                {
                    FC.ExecuteBlock(StageSetter.StageNames[StageSetter.StageNumber]);
                    PM.canMove = false;
                }

                nowMovingFloor = false;
                initialized = false;
                MoveTime = 0;
            }
        }
    }

    void UpFloor()
    {
        FloorNumber = Mathf.Clamp(FloorNumber + 1, 1, 34);
        remainedFloor -= 1;
        StageSetter.FloorStrengthIndex++;
        
    }

    public static float timeScale;

    public void Initialize()
    {
        FloorText.text = "Floor "+FloorNumber;
        timeScale = 1;
        // Runs the listeners set in the Inspector, then hides every pooled object before
        // EquipmentManager's start hook.
        unityEvent.Invoke();
        foreach (var pp in PPs)
        {
            pp.DisActiveAllObj();
        }
        EM.OnStageStart();
    }

    public void OnMoveFloor()
    {
        SME.EndStageEffect();
        nowMovingFloor = true;
        MoveTime = 0;
    }

    float White;

    public void OnKilledAllEnemy(bool isBossStage)
    {
        White = 0.5f;

        // Only the second pool's objects are hidden.
        PPs[1].DisActiveAllObj();

        if (isBossStage)
        {
            // Waits in KillBossEffect use scaled time, so at 0.2 the first 0.3 seconds take 1.5
            // real seconds.
            Time.timeScale = 0.2f;
            PM.motionState = 3;
            StartCoroutine("KillBossEffect");
            
        }
    }

    IEnumerator KillBossEffect()
    {
        yield return new WaitForSeconds(0.3f);
        PM.canMove = false;
        yield return new WaitForSeconds(0.2f);
        material.SetFloat("_WhiteAlpha", 0);
        Time.timeScale = 1;
        PM.StopMoving();
        FC.ExecuteBlock("Killed" + StageSetter.StageNames[StageSetter.StageNumber] + "Boss");
    }
}
