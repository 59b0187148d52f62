/*
 * Splits the pointer animation hooks between two animators: show, hide and death go to the horde
 * pointer animator, and blink and damage go to the health animator that draws the circular health
 * bar.
 */
namespace Gameplay.Units.Icons.Animations
{
    using UnityEngine;

    public class CirclePointerAnimation : GroupPointerAnimator
    {
        [SerializeField]
        private HordeHealthAnimator _hordeHealthAnimator;
        [SerializeField]
        private HordePointerAnimator _hordePointerAnimator;
        
        public override void PlayShow()
        {
            _hordePointerAnimator.Show();
        }

        public override void PlayHide()
        {
            _hordePointerAnimator.Hide();
        }

        public override void PlayBlink()
        {
            _hordeHealthAnimator.Blink();
        }

        public override float PlayDeath()
        {
            _hordePointerAnimator.Die();
            // Every death reports 1, and Pointer.PlayDeath passes that on to its caller while the
            // pointer is visible.
            return 1f;
        }

        public override void PlayDamaged(float health01)
        {
            _hordeHealthAnimator.ShowTakeDmg(health01);
        }

        public override void PlayShowImmediately()
        {
            _hordePointerAnimator.ShowImmediately();
        }

        public override void PlayHideImmediately()
        {
            _hordePointerAnimator.HideImmediately();
        }
    }
}
