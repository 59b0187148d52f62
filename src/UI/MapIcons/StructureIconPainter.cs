/*
 * Colors a structure icon and its HP background from preset color pairs for the constructing,
 * completed and ruined states. Each public setter applies a preset through SetColor and remembers
 * it as the current color; repair and extra adapting reuse the constructing preset.
 * PlayHitSequence uses a DOTween sequence to flash the hit colors, then restores the remembered
 * preset after a fixed delay. Any regular color change kills that sequence, so the delayed restore
 * cannot override it.
 */
using DG.Tweening;
using UnityEngine;
using Utilities.Extensions;


namespace UI.MapIcons
{
    public class StructureIconPainter : MonoBehaviour
    {
        [SerializeField] private StructureIconColor constructingColor;
        [SerializeField] private StructureIconColor completedColor;
        [SerializeField] private StructureIconColor ruinedColor;
        [SerializeField] private StructureIconColor hitColor;
        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private SpriteRenderer hpBackground;
        [SerializeField] private SpriteRenderer[] coloredImages;

        /// <summary>
        /// The preset restored after a hit flash; it stays null until a public setter runs, so
        /// CurrentIconColor and the restore need one of those setters called first.
        /// </summary>
        private StructureIconColor _currentColor;
        private Sequence _colorChangingSequence;
        
        /// <summary>
        /// Seconds the hit color stays before the current color returns.
        /// </summary>
        private const float RenewTime = 2;

        public Color CurrentIconColor => _currentColor.IconColor;

        public void SetConstructingColor()
        {
            SetColor(constructingColor);
            _currentColor = constructingColor;
        }
        
        public void SetCompletedColor()
        {
            SetColor(completedColor);
            _currentColor = completedColor;
        }
        
        public void SetRuinedColor()
        {
            SetColor(ruinedColor);
            _currentColor = ruinedColor;
        }

        public void SetRepairColor()
        {
            SetColor(constructingColor);
            _currentColor = constructingColor;
        }

        public void OnExtraAdaptingStart()
        {
            SetColor(constructingColor);
            _currentColor = constructingColor;
        }

        /// <summary>
        /// Cancels any earlier flash first, so repeated hits restart the 2-second timer instead of
        /// overlapping.
        /// </summary>
        public void PlayHitSequence()
        {
            KillSequence();
            _colorChangingSequence = DOTween.Sequence()
                .AppendCallback(SetHitColor)
                .AppendInterval(RenewTime)
                .AppendCallback(SetCurrentColor);
        }

        private void SetCurrentColor()
        {
            SetColor(_currentColor);
        }
        /// <summary>
        /// Passes false because this runs inside the sequence itself; killing the sequence here
        /// would drop the restore step.
        /// </summary>
        private void SetHitColor()
        {
            SetColor(hitColor, false);
        }

        /// <summary>
        /// The icon and the extra colored images take the icon color, and the HP background takes
        /// the background color; by default any running hit sequence is killed first.
        /// </summary>
        private void SetColor(StructureIconColor color, bool killSequence = true)
        {
            if (killSequence)
                KillSequence();
            
            icon.ChangeColorAndStayAlpha(color.IconColor);
            hpBackground.ChangeColorAndStayAlpha(color.BackgroundColor);
            
            foreach (SpriteRenderer colored in coloredImages)
            {
                colored.ChangeColorAndStayAlpha(color.IconColor);
            }
        }

        /// <summary>
        /// Kill(false) stops the sequence without completing it, so the pending restore callback
        /// does not run.
        /// </summary>
        private void KillSequence()
        {
            _colorChangingSequence?.Kill(false);
        }

        /// <summary>
        /// Kills the sequence so that none of its callbacks run after this component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            KillSequence();
        }
    }
}
