/*
 * Disables the Animator once a state has played through once and the other layer is in its resting
 * state, so an idle tile stops being animated.
 */
using UnityEngine;

public class SWTileRendererAnimatorOptimization : StateMachineBehaviour
{
    private bool endStateReached = false;


    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reset on every entry so the end-of-state check runs once per visit to the state.
        endStateReached = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!endStateReached && stateInfo.normalizedTime >= 1f)
        {
            endStateReached = true;
            if ((layerIndex == 0 && animator.GetCurrentAnimatorStateInfo(1).IsName("Empty")) || (layerIndex == 1 && animator.GetCurrentAnimatorStateInfo(0).IsName("IdleNotGlowing")))
            {
                animator.enabled = false;
            }
        }
    }
}
