/*
 * A pointer animator with no show, hide, blink or death animation that only flashes an icon
 * overlay when damage is taken. The overlay is made transparent each time the component is enabled
 * or disabled.
 */
namespace Gameplay.Units.Icons.Animations
{
    using DG.Tweening;
    using UnityEngine;
    using Utilities.Extensions;

    public class EmptyPointerAnimator : GroupPointerAnimator
    {
        [SerializeField]
        private float _takeDamageDuration = 0.3f;

        [SerializeField]
        private float _waitAfterDamage = 0.1f;
        
        [SerializeField] 
        private SpriteRenderer _iconOverlay;
        
        private Tween _takeDamageSequence;

        private void OnEnable()
        {
            _iconOverlay.ChangeAlpha(0f);
        }

        private void OnDisable()
        {
            _iconOverlay.ChangeAlpha(0f);
        }

        public override void PlayShow()
        {
        }

        public override void PlayHide()
        {
        }

        public override void PlayBlink()
        {
        }

        public override float PlayDeath()
        {
            // Death has no animation here, so it reports 0.
            return 0f;
        }
        
        public override void PlayDamaged(float health01)
        {
            // While a flash and its trailing pause are still running, further hits are dropped
            // rather than restarted. With the defaults, the 0.1 s pause follows the 0.3 s blink.
            if (_takeDamageSequence.IsActive())
            {
                return;
            }

            _takeDamageSequence = _iconOverlay.DOBlink(_takeDamageDuration, 1, 0.4f)
                .AppendInterval(_waitAfterDamage);
            _takeDamageSequence.Play();
        }

        public override void PlayShowImmediately()
        {
        }

        public override void PlayHideImmediately()
        {
        }
    }
}
