/*
 * Wraps an Animator parameter in enter and exit callbacks. The base class does nothing on either
 * call. The boolean variant keeps its bool true from enter until exit. The trigger variant fires
 * its trigger on enter only. Callers supply the Animator and a parameter hash they have already
 * computed.
 */
using UnityEngine;

namespace Animations
{
    public abstract class AnimationStateBase
    {
        protected Animator animator;
        
        protected AnimationStateBase(Animator animator)
        {
            this.animator = animator;
        }
        
        public virtual void OnEnterAnimationState()
        {
        }
        
        public virtual void OnExitAnimationState()
        {
        }
    }

    public class BooleanAnimationState : AnimationStateBase
    {
        /// <summary>
        /// Hash of the Animator bool parameter, as produced by Animator.StringToHash. It is passed
        /// straight to SetBool.
        /// </summary>
        protected int animationBoolHash;
        
        public BooleanAnimationState(Animator animator, int animationBoolHash) : base(animator)
        {
            this.animationBoolHash = animationBoolHash;
        }
        
        public override void OnEnterAnimationState()
        {
            base.OnEnterAnimationState();
            animator.SetBool(animationBoolHash, true);
        }
        
        public override void OnExitAnimationState()
        {
            base.OnExitAnimationState();
            animator.SetBool(animationBoolHash, false);
        }
    }
    
    public class TriggerAnimationState : AnimationStateBase
    {
        protected int animationTriggerHash;
        
        public TriggerAnimationState(Animator animator, int animationTriggerHash) : base(animator)
        {
            this.animationTriggerHash = animationTriggerHash;
        }
        
        /// <summary>
        /// Exit is inherited and does nothing, because Unity resets a trigger on its own once a
        /// transition consumes it.
        /// </summary>
        public override void OnEnterAnimationState()
        {
            base.OnEnterAnimationState();
            animator.SetTrigger(animationTriggerHash);
        }
    }
}
