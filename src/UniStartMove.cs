using UnityEngine;

public class UniStartMove : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Requires a Uni component on the same object as the Animator.
        animator.GetComponent<Uni>().StartMove();
    }
}
