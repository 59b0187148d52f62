/*
 * Base for map-icon animators that swap an icon between a warning sprite and its default look.
 * Subclasses provide the default sprite, colour and visibility. Each swap is a 0.5 s DOTween
 * sequence: the icon shrinks to zero, changes sprite and colour, then grows to a given scale. The
 * sequence is returned to the caller. _currentWarningSprite blocks the same warning from replaying
 * until the icon is reset to default.
 */
using DG.Tweening;
using UI.MapIcons;
using UnityEngine;

namespace UI.StructureIcon
{
    public abstract class IconAnimatorController : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer iconImage;
        [SerializeField] private Color problemColor;
        [SerializeField] protected MapIcon mapIcon;
        [SerializeField] protected Sprite NoPathIcon;

        private Sequence _currentSequence;
        /// <summary>
        /// The warning now on display, or null in the default state; subclasses clear it when they
        /// reset without animating.
        /// </summary>
        protected Sprite _currentWarningSprite;

        protected abstract Color GetBaseIconColor();
        protected abstract Sprite GetBaseIconSprite();
        protected abstract bool GetBaseVisibilityStatus();
        /// <summary>
        /// Returns null when the icon layer is off or this warning is already shown. Otherwise it
        /// activates the icon, records the warning and animates to the sprite tinted with
        /// problemColor.
        /// </summary>
        protected Sequence PlayWarningAnim(Sprite sprite, float scaleMultiplier = 1f)
        {
            if (!CanPlayAnimationFor(sprite))
            {
                return null;
            }
            
            Restart();

            mapIcon.SetActive(true);
            _currentWarningSprite = sprite;
            return JustShowingSequence(sprite, problemColor, scaleMultiplier);
        }

        public virtual Sequence PlayBackToDefaultStateAnim(float scaleMultiplier = 1f)
        {
            var sprite = GetBaseIconSprite();
            var color = GetBaseIconColor();
            var visibilityStatus = GetBaseVisibilityStatus();
            // Cleared before the visibility check so any warning can play again, even when the
            // icon ends up hidden.
            _currentWarningSprite = null;
            if (!visibilityStatus)
            {
                mapIcon.SetActive(false);
                return null;
            }

            return JustShowingSequence(sprite, color, scaleMultiplier);
        }

        /// <summary>
        /// Returns null when the sprite is already set, so the colour is not updated in that case
        /// either. Otherwise the sprite and colour change at the midpoint, while the icon is scaled
        /// to zero, and the icon then grows to one times scaleMultiplier.
        /// </summary>
        private Sequence JustShowingSequence(Sprite sprite, Color colorToSet, float scaleMultiplier)
        {
            if (iconImage.sprite == sprite)
            {
                return null;
            }

            var seq = DOTween.Sequence();

            seq.Append(
                iconImage.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
                {
                    iconImage.sprite = sprite;
                    iconImage.color = colorToSet;
                })
            );

            seq.Append(iconImage.transform.DOScale(Vector3.one * scaleMultiplier, 0.25f));

            return seq;
        }

        /// <summary>
        /// The layer check comes first, so no warning plays while the icon's layer is inactive,
        /// even a new one.
        /// </summary>
        public bool CanPlayAnimationFor(Sprite sprite)
        {
            if (!mapIcon.IsSpecificLayerActivated)
            {
                return false;
            }

            if (_currentWarningSprite != null && _currentWarningSprite == sprite)
            {
                return false;
            }

          return true;
        }
        
        private void OnDestroy()
        {
            _currentSequence?.Kill();
        }

        public void Restart()
        {
            _currentSequence?.Kill();
        }

        public Sequence PlayNoPathAnimation()
        {
            // The no-path warning grows to twice the normal scale.
            return PlayWarningAnim(NoPathIcon, 2f);
        }
    }
}
