/*
 * Abstract animation hooks that a Pointer drives for show, hide, blink, death and damage.
 * PlayDeath returns a float that Pointer.PlayDeath hands back to its caller.
 */
namespace Gameplay.Units.Icons.Animations
{
    using DG.Tweening;
    using UnityEngine;

    public abstract class GroupPointerAnimator : MonoBehaviour
    {
        public abstract void PlayShow();
        public abstract void PlayHide();
        public abstract void PlayBlink();
        public abstract float PlayDeath();
        public abstract void PlayDamaged(float health01);
        public abstract void PlayShowImmediately();
        public abstract void PlayHideImmediately();
    }
}
