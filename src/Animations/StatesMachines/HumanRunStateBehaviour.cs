/*
 * Clears the building, chopping, demolishing and digging bools whenever the Animator enters the
 * state that carries this behaviour. This keeps work flags set earlier from staying on once the
 * character runs.
 */
using Animations;
using UnityEngine;

namespace Animations.StatesMachines
{
    public class HumanRunStateBehaviour : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool(UnityAnimationCharacterController.BuildingID, false);
            animator.SetBool(UnityAnimationCharacterController.ChoppingID, false);
            animator.SetBool(UnityAnimationCharacterController.DemolishingID, false);
            animator.SetBool(UnityAnimationCharacterController.DiggingID, false);
        }
    }
}
