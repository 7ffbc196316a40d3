/*
 * Opens the skill selector after a held press. While the mouse is down, the player is in Slow
 * state and the player can move, hold time builds up. At longTapTimeLimit the canvas jumps to the
 * pointer and enables SkillSelector, once per press. Any other frame resets the hold.
 */
using UnityEngine;

public class SkillCanvas : MonoBehaviour
{
    bool isActivated;

    [SerializeField] Camera _camera;
    [SerializeField] SkillSelector SS;
    [SerializeField] PlayerMove PM;

    float longtapTime;
    public float longTapTimeLimit = 0.3f;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0) && PM.motionState == PlayerMove.MotionState.Slow && PM.canMove)
        {
            longtapTime += Time.deltaTime;

            if(longtapTime >= longTapTimeLimit && !isActivated)
            {
                transform.position = _camera.ScreenToWorldPoint(Input.mousePosition) + new Vector3(0, 0, 5);
                SS._enable = true;
                isActivated = true;
            }
        }
        else
        {
            longtapTime = 0;
            isActivated = false;
        }
    }
}
