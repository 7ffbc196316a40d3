/*
 * When its animator state is entered, stops the player's movement. It uses the PlayerMove found
 * among the animator's children, fetched once and cached for later entries.
 */
using UnityEngine;

public class Player_AttackBehav : StateMachineBehaviour
{
    private PlayerMove pm;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(pm == null)
        {
            pm = animator.GetComponentInChildren<PlayerMove>();
        }
        pm.StopMoving();
    }
}
