/*
 * Plays a timed ruin effect over a structure. The pooled object holds several collapse animations
 * and picks the one whose Id matches the structure's draft Id. It places that animation on the
 * structure and drives it with a DOTween sequence. Callers should check HasAnimFor before
 * ShowAnimFor and listen to OnAnimationComplete for the end of the effect. Despawning resets and
 * hides every child animation.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Gameplay.Rebuilding;
using UnityEngine;
using Zenject;

namespace Animations.RuinedStructures
{
    public class RuinComplexAnimation : MonoBehaviour, IPoolable
    {
        /*************************************************************  EVENTS  ****************************************************************/

        public event Action<RuinComplexAnimation> OnAnimationComplete;



        /**************************************************************  FIELDS  ***************************************************************/
        #pragma warning disable 0649
        [SerializeField]
        private List<CollapseElementsAnimation> animations;
        #pragma warning restore 0649

        private CollapseElementsAnimation _currentAnimation;
        private Sequence _currentSequence;
        /// <summary>
        /// Seconds between starting the collapse and starting the hide. HideTime is both the hide
        /// animation's duration and the wait before completion, so the whole effect ends 8 + 5 = 13
        /// seconds after ShowAnimFor.
        /// </summary>
        private const float WaitToHideTime = 8f;
        private const float HideTime = 5f;

        private readonly Dictionary<string, CollapseElementsAnimation> _animationsDict =
            new Dictionary<string, CollapseElementsAnimation>();



        /***********************************************************  INJECTIONS  **************************************************************/

        [Inject]
        public void Construct()
        {
            for (int i = 0; i < animations.Count; i++)
            {
                // Add throws on a duplicate Id, so each serialized animation needs a distinct Id.
                _animationsDict.Add(animations[i].Id, animations[i]);
            }
        }



        /************************************************************  MAIN METHODS  **************************************************************/

        public bool HasAnimFor(Structure structure)
        {
            return _animationsDict.ContainsKey(structure.Draft.Id);
        }

        public void ShowAnimFor(Structure structure)
        {
            // Killing an unfinished sequence drops its pending callbacks, so an interrupted run
            // never raises OnAnimationComplete.
            if(_currentSequence != null)
            {
                _currentSequence.Kill();
                _currentSequence = null;
            }

            SetCurrentAnimation(structure);

            _currentSequence = DOTween.Sequence();
            // The callback order fixes the timeline: collapse at the start, hide at 8 s,
            // completion event at 13 s.
            _currentSequence.AppendCallback(PlayCollapseAnimation);
            _currentSequence.AppendInterval(WaitToHideTime);
            _currentSequence.AppendCallback(PlayHideAnimation);
            _currentSequence.AppendInterval(HideTime);
            _currentSequence.AppendCallback(NotifyAnimationEnd);
        }

        private void PlayCollapseAnimation()
        {
            _currentAnimation.PlayCollapseAnimation();
        }
        
        private void PlayHideAnimation()
        {
            _currentAnimation.PlayHideAnimation(HideTime);
        }

        private void NotifyAnimationEnd()
        {
            OnAnimationComplete?.Invoke(this);
        }

        private void SetCurrentAnimation(Structure structure)
        {
            // The indexer throws KeyNotFoundException when no animation matches the draft Id,
            // which HasAnimFor lets callers avoid.
            _currentAnimation = _animationsDict[structure.Draft.Id];
            _currentAnimation.gameObject.SetActive(true);
            var animTransform = _currentAnimation.transform;
            var structureTransform = structure.transform;
            // Position and rotation are matched in world space, scale as local scale.
            animTransform.position = structureTransform.position;
            animTransform.localScale = structureTransform.localScale;
            animTransform.rotation = structureTransform.rotation;
        }



        /***************************************************************  POOLABLE  ********************************************************/

        public void Clear()
        {
            // Resets every animation, not only the current one, so the object returns to the pool
            // with all children hidden.
            foreach (var anim in animations)
            {
                anim.ClearAnimation();
                anim.gameObject.SetActive(false);
            }
        }

        public void OnSpawned()
        {
        }

        public void OnDespawned()
        {
            Clear();
        }


    

        /***************************************************************  POOL  ********************************************************/

        public class Pool : MonoPoolableMemoryPool<RuinComplexAnimation>  { }
        
    }
}
