/*
 * Animator state behaviour that holds a serialized collapse-animation reference and overrides no
 * state callbacks.
 */
using Animations.RuinedStructures;
using UnityEngine;

namespace Animations.StatesMachines
{
    public class CollapseStateBehaviour : StateMachineBehaviour
    {
        [SerializeField] private CollapseElementsAnimation collapseAnim;
    }
}
