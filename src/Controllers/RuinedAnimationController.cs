/*
 * Plays a pooled ruin animation for a structure and returns the instance to the pool when it
 * reports completion.
 */
using Animations.RuinedStructures;
using Gameplay.Rebuilding;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class RuinedAnimationController
    {

        private readonly RuinComplexAnimation.Pool _complexAnimationsPool;

        public RuinedAnimationController(RuinComplexAnimation.Pool complexAnimationsPool)
        {
            _complexAnimationsPool  = complexAnimationsPool;
        }

        public void ShowAnimFor(Structure structure)
        {
            var complexAnimation = _complexAnimationsPool.Spawn();
            complexAnimation.OnAnimationComplete += HandleAnimationComplete;
            
            // The animation is started only when this instance has one for the given structure.
            if(complexAnimation.HasAnimFor(structure))
                complexAnimation.ShowAnimFor(structure); 
        }

        private void HandleAnimationComplete(RuinComplexAnimation complexAnimation)
        {
            // The handler is removed before despawning, so a reused instance does not call it a
            // second time.
            complexAnimation.OnAnimationComplete -= HandleAnimationComplete;
            _complexAnimationsPool.Despawn(complexAnimation);
        }
    }
}
