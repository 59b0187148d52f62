/*
 * Animates a group's circular health display. A damage call sets the health bar fill and flashes
 * the lost-health bar and the icon overlay, while a blink call flashes the health overlay. The two
 * sequences are tracked separately. Enabling the component completes both and resets the bar
 * alphas, so a reused object starts from the same look.
 */
namespace Gameplay.Units.Icons.Animations
{
    using DG.Tweening;
    using UnityEngine;
    using MapOperator.Runtime.Utils.Extensions;
    using Utilities;
    using Utilities.Extensions;

    public class HordeHealthAnimator : MonoBehaviour
    {
        [SerializeField] 
        private float _takeDamageDuration = 0.3f;

        [SerializeField] 
        private float _waitAfterDamage = 0.1f;

        [SerializeField] 
        private float _blinkTickDuration = 0.1f;

        [SerializeField] 
        private int _blinkTicks = 2;
        
        [SerializeField]
        private CircleProgressBar _healthLost;

        [SerializeField]
        private CircleProgressBar _healthBar;
        
        [SerializeField]
        private CircleProgressBar _healthOverlay;
        
        [SerializeField]
        private SpriteRenderer _iconOverlay;

        private Sequence _takeDamageSequence;
        private Sequence _blinkSequence;

        private void OnEnable()
        {
            _healthLost.SetProgress(1f);
            RestoreState();
        }

        public void ShowTakeDmg(float fill)
        {
            // The fill is applied on every call, even when the flash is skipped. For example, hits
            // at 0.6 then 0.4 within one flash leave the bar at 0.4 with a single flash.
            _healthBar.SetProgress(fill);
            PlayDamageTaken();
        }

        private void PlayDamageTaken()
        {
            if (_takeDamageSequence.IsActive())
            {
                return;
            }

            _takeDamageSequence = GraphicsExtension.DoBlink(_takeDamageDuration, 1, gameObject, 0.4f,
                    new SpriteRenderer[] { _healthLost.Renderer, _iconOverlay })
                .AppendInterval(_waitAfterDamage)
                .Play();
        }

        public void Blink()
        {
            // A new blink restarts rather than being dropped: the running one is killed with
            // completion, so it ends in its final state first.
            if (_blinkSequence.IsActive())
            {
                _blinkSequence.Kill(true);
            }

            _blinkSequence = _healthOverlay.Renderer.DOBlink(_blinkTickDuration, _blinkTicks, 1f)
                .Play();
        }

        private void RestoreState()
        {
            _blinkSequence?.Kill(true);
            _takeDamageSequence?.Kill(true);
            
            _healthBar.Renderer.color = _healthBar.Renderer.color.ChangeAlpha(1f);
            _healthOverlay.Renderer.color = _healthOverlay.Renderer.color.ChangeAlpha(0f);
            _iconOverlay.color =_iconOverlay.color.ChangeAlpha(0f);
            _healthLost.Renderer.ChangeAlpha(0f);
        }
    }
}
