/*
 * Plays and undoes a ruined structure's collapse. A collapse sets the animator's Destroyed bool,
 * turns on the dust particle objects and refreshes the emblems. A separate call sinks the object
 * with a tween. ClearAnimation undoes these visuals so the same object can collapse again.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Animations.RuinedStructures
{
    [System.Serializable]
    public class CollapseElementsAnimation : MonoBehaviour
    {
        /// <summary>
        /// Hashed once and shared by all instances, so SetBool never looks up the string.
        /// </summary>
        private static readonly int DestroyedId = Animator.StringToHash("Destroyed");
        
        [SerializeField] private string id;
        [SerializeField] private Animator animator;
        [SerializeField]  private EmblemsChecker emblemsChecker;

        public List<GameObject> dustParticle;

        private const float HideDistance = 6.5f;

        public string Id => id;


        public void PlayCollapseAnimation()
        {
            animator.SetBool(DestroyedId, true);
            
            for (int i = 0; i < dustParticle.Count; i++)
            {
                dustParticle[i].SetActive(true);
            }

            if (emblemsChecker != null)
            {
                emblemsChecker.SetEmblems();
            }
            
        }

        public void PlayHideAnimation(float hideTime)
        {
            // Moves the object down 6.5 units from its height at the moment of the call. With y =
            // 2, the target is -4.5, reached after hideTime.
            transform.DOMoveY(transform.position.y - HideDistance, hideTime);
        }

        public void ClearAnimation()
        {
            // Destroyed is cleared here so a later collapse plays again. Any hide tween is killed, so the object
            // stops wherever it is.
            animator.SetBool(DestroyedId, false);
            transform.DOKill();

            for (int i = 0; i < dustParticle.Count; i++)
            {
                dustParticle[i].SetActive(false);
            }
        }
    }
}
