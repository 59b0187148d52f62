/*
 * Street light that workers gather with the chopping animation. When gathering finishes, it hides
 * its mark, plays the fall animation, stays for the configured RTS stay time, plays the hide
 * animation and then disposes itself.
 */
using System.Collections;
using Core;
using Core.Configs;
using DG.Tweening;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using UnityEngine;
using Zenject;

namespace Gameplay.ObjectOnMap
{
    public class Streetlight : GatherableObject
    {
        private FallAnimConfig _fallAnimConfig;
        private FallAnimation _fallAnimation;
        
        /// <summary>
        /// Called by Zenject injection; the config and animation must be set before gathering
        /// completes.
        /// </summary>
        [Inject]
        public void Construct(FallAnimConfig fallAnimConfig,
            FallAnimation fallAnimation, CoroutineRunner coroutineRunner)
        {
            _fallAnimConfig = fallAnimConfig;
            _fallAnimation = fallAnimation;
        }

        public override void EnableGatherAnimation(Character worker)
        {
            worker.AnimationController.Chopping(true);
        }

        public override void DisableGatherAnimation(Character worker)
        {
            worker.AnimationController.Chopping(false);
        }

        protected override void OnGatheringDone()
        {
            StartCoroutine(DisableWithAnimation());
        }

        /// <summary>
        /// Each step waits for the previous one, so Dispose runs only after the hide animation has
        /// finished.
        /// </summary>
        private IEnumerator DisableWithAnimation()
        {
            HideMark();
            yield return _fallAnimation.Fall(gameObject);
            yield return new  WaitForSeconds(_fallAnimConfig.ModelStayTimeRTS);
            yield return _fallAnimation.Hide(gameObject);
            Dispose();
        }
    }
}
