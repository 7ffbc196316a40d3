/*
 * Warp point that moves the player on after they stand inside it for one second. Each stage start
 * puts it in a random corner and chooses whether it is usable from the save progress and the
 * floors left. On other stages it calls StageManager.OnMoveFloor; on the tutorial stage it fades
 * in a white cover, records first progress and goes to the Title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarpPoint : MonoBehaviour
{
    [SerializeField] StageManager SM;
    [SerializeField] Image coverimage;

    public static int warpTimeScale=1;

    readonly int WhiteHash = Shader.PropertyToID("_WhiteAlpha");
    

    [SerializeField] SceneMoveEffect SME;

    [SerializeField] bool isTutorial;

    BoxCollider2D BC2;
    SpriteRenderer SR;

    float time;

    bool InPlayer;

    /// <summary>
    /// Set only outside the tutorial, so every use is guarded by isTutorial.
    /// </summary>
    ParticleSystem.EmissionModule PS;

    private void Awake()
    {
        BC2 = GetComponent<BoxCollider2D>();
        SR = GetComponent<SpriteRenderer>();

        if (!isTutorial)
        PS = GetComponent<ParticleSystem>().emission;
    }

    public void OnStageStart()
    {
        CheckFloor();

        int Rx = Random.Range(0, 2);
        int Ry = Random.Range(0, 2);
        // Each axis is 9 or -9, e.g. Rx 1 and Ry 0 give (-9, 9).
        transform.position = new Vector2(-18 * Rx + 9, -18 * Ry + 9);
    }

    private void CheckFloor()
    {
        var progress = SaveData.gameData.StageProgress;
        var floor = StageManager.remainedFloor;

        // On the last floor the whole object is turned off, unlike the greyed state below.
        if (floor == 1) { gameObject.SetActive(false); return; }

        else if(floor == 6) { SetActive(false); return; }

        else if(StageSetter.StageNumber==progress.x) 
        {
            // On the furthest stage reached, floors above the saved floor are greyed, e.g. saved 3
            // leaves floors 1 to 3 usable.
            if(StageManager.FloorNumber>progress.y) { SetActive(false);return; }
        }

        SetActive(true);
    }

    /// <summary>
    /// Not GameObject.SetActive: it only switches the trigger and tints the sprite grey when off.
    /// </summary>
    public void SetActive(bool value)
    {
        BC2.enabled = value;
        if (value)
        {
            SR.color = Color.white; return;
        }

        SR.color = new Color(0.2f, 0.2f, 0.2f, 1);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (!isTutorial)
            {
                Debug.Log( isTutorial);
                PS.enabled = true;
            }
                
            InPlayer = true;
            
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (!isTutorial) PS.enabled = false;
            InPlayer = false;
                // Leaving resets the timer, so the full second must be spent in one stay.
                time = 0;
            
        }
    }

    private void Update()
    {
        if (InPlayer)
        {
            time += Time.deltaTime * warpTimeScale;

            if (StageSetter.StageNumber == 0)
            {
                if (time < 1)
                {
                    // The cover's alpha follows time, reaching full white at 1.
                    coverimage.color = new Color(1, 1, 1, time);
                }
                else
                {
                    SaveData.gameData.StageProgress = new Vector2Int(1, 0);
                    EventMethodCaller.SetStoryProgress(2);
                    SME.MoveSceneWithoutEffect("Title");

                    InPlayer = false;
                }

                return;
            }

            if (time > 1)
            {
                SM.OnMoveFloor();
                // Cleared so the move starts once; the next trigger enter allows it again.
                InPlayer = false;
            }
                
        }
    }
}
