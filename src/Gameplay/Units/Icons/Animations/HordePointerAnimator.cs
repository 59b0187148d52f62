/*
 * Animates a horde pointer's scale with DOTween. Show and Hide tween it to 1 or 0, Die shrinks it
 * over a longer time, and the Immediately variants set the scale at once. The underground look is
 * driven by an animator bool.
 */
using DG.Tweening;
using UnityEngine;

namespace Gameplay.Units.Icons.Animations
{
    /// <summary>
    /// Scales a horde's pointer in and out, shrinks it away on death, and switches its look while
    /// the horde is underground.
    /// </summary>
    public class HordePointerAnimator : MonoBehaviour
    {
        private static readonly int InGround = Animator.StringToHash("InGround");

        [SerializeField] private Transform pointer;
        [SerializeField] private Animator animator;
        [SerializeField] private float showDuration = 0.25f;
        [SerializeField] private float dieDuration = 1f;

        /// <summary>
        /// Without an assigned pointer, the component's own transform is scaled.
        /// </summary>
        private Transform Pointer => pointer != null ? pointer : transform;

        public void Show()
        {
            ScaleTo(1f, showDuration);
        }

        public void Hide()
        {
            ScaleTo(0f, showDuration);
        }

        public void ShowImmediately()
        {
            ScaleTo(1f, 0f);
        }

        public void HideImmediately()
        {
            ScaleTo(0f, 0f);
        }

        public void Die()
        {
            ScaleTo(0f, dieDuration);
        }

        public void SetInGroundState(bool state)
        {
            if (animator != null)
            {
                animator.SetBool(InGround, state);
            }
        }

        private void ScaleTo(float scale, float duration)
        {
            // Running tweens are killed first, so an older tween cannot override the new target.
            Pointer.DOKill();
            // A zero duration skips the tween and writes the scale directly.
            if (duration <= 0f)
            {
                Pointer.localScale = Vector3.one * scale;
                return;
            }

            Pointer.DOScale(scale, duration);
        }
    }
}
