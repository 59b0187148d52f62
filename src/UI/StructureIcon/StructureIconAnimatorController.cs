/*
 * Animates the map icon of a structure or similar object. It turns game states such as missing
 * resources, missing workers, night, a full stockroom and winter into warning sprites with their
 * own scales through the base warning animation. It also runs a damage blink on two overlay
 * renderers. Structures marked _isStructure hide their icon outright on reset, and other objects
 * return to the StructureIcon's base look when _visibilityStatus allows it.
 */
using DG.Tweening;
using Gameplay.GameResources;
using UI.MapIcons;
using UnityEngine;
using Utilities.Extensions;

namespace UI.StructureIcon
{
    public class StructureIconAnimatorController : IconAnimatorController
    {
        [SerializeField] private UI.MapIcons.StructureIcon structureIcon;

        [SerializeField] private Sprite noResourcesIcon;
        [SerializeField] private Sprite noAssignedWorkersIcon;
        [SerializeField] private Sprite nightIcon;
        [SerializeField] private Sprite noRoomInStockroomIcon;
        [SerializeField] private Sprite winterIcon;

        [SerializeField] private float noResScaleMultiplier;
        [SerializeField] private float noWorkersScaleMultiplier;
        [SerializeField] private float nightScaleMultiplier;
        [SerializeField] private float stockroomScaleMultiplier;
        [SerializeField] private float winterScaleMultiplier;

        /// <summary>
        /// Blink length, and the pause appended after it that keeps further blinks blocked a little
        /// longer.
        /// </summary>
        [SerializeField] private float damgeBlinkDuration = 0.3f;
        [SerializeField] private float waitAfterBlink = 0.1f;

        [SerializeField] private SpriteRenderer _iconOverlay;
        [SerializeField] private SpriteRenderer _healthOverlay;

        [SerializeField] private bool _isStructure;

        /// <summary>
        /// Read by GetBaseVisibilityStatus, so a change only takes effect at the next reset to
        /// default.
        /// </summary>
        private bool _visibilityStatus = true;
        private Sequence damgeBlinkSequence;

        private void OnEnable()
        {
            // The overlays start fully transparent each time the object is enabled; only the
            // damage blink makes them visible.
            _iconOverlay.ChangeAlpha(0);
            _healthOverlay.ChangeAlpha(0);
        }

        public void SetIconVisibilityStatus(bool status)
        {
            _visibilityStatus = status;
        }

        /// <summary>
        /// When _isStructure is set the icon is hidden at once and nothing animates. Otherwise the
        /// base is called without the argument, so it scales back to 1.
        /// </summary>
        public override Sequence PlayBackToDefaultStateAnim(float scaleMultiplier = 1f)
        {
            if (_isStructure)
            {
                _currentWarningSprite = null;
                mapIcon.SetActive(false);
                return null;
            }
            return base.PlayBackToDefaultStateAnim();
        }

        public Sequence PlayNoResourcesIconAnimation(ResourceID resource)
        {
            // The warning sprite depends on the missing resource, so two different missing
            // resources can replace each other, while the same one is not replayed.
            return PlayWarningAnim(GetResourcesSprite(resource), noResScaleMultiplier);
        }

        public Sequence PlayNoAssignedWorkersIconAnimation()
        {
            return PlayWarningAnim(noAssignedWorkersIcon, noWorkersScaleMultiplier);
        }

        public Sequence PlayNightIconAnimation(System.Action onFinished = null)
        {
            return PlayWarningAnim(nightIcon, nightScaleMultiplier);
        }

        public Sequence PlayNoRoomInStockroomAnimation(System.Action onFinished = null)
        {
            return PlayWarningAnim(noRoomInStockroomIcon, stockroomScaleMultiplier);
        }

        public Sequence PlayWinterIconAnimation(System.Action onFinished = null)
        {
            return PlayWarningAnim(winterIcon, winterScaleMultiplier);
        }

        private Sprite GetResourcesSprite(ResourceID resource)
        {
            // Resource sprites come from the shared resources data container singleton.
            return Data.Resorces.ResourcesDataContainer.Instance.GetResourcesSprite(resource);
        }

        protected override Color GetBaseIconColor()
        {
            return structureIcon.CurrentColor;
        }

        protected override Sprite GetBaseIconSprite()
        {
            return structureIcon.BaseSprite;
        }

        /// <summary>
        /// DOTween's IsActive is false for a null or finished sequence, so a new blink starts only
        /// after the previous blink and its trailing wait are over; hits during that time are
        /// ignored.
        /// </summary>
        public void PlayDamageBlink()
        {
            if (damgeBlinkSequence.IsActive())
            {
                return;
            }

            damgeBlinkSequence = GraphicsExtension.DoBlink(damgeBlinkDuration, 1, base.gameObject, 0.6f,
                    new SpriteRenderer[] { _iconOverlay, _healthOverlay })
                .AppendInterval(waitAfterBlink).Play();
        }

        protected override bool GetBaseVisibilityStatus()
        {
            return _visibilityStatus;
        }
    }
}
