/*
 * Drives the warning icon of a work area: it swaps the base map icon for the no-workers or night
 * sprite with its own scale, and uses the map icon's own sprite and colour when returning to the
 * default state, which is always shown.
 */
using DG.Tweening;
using UnityEngine;

namespace UI.StructureIcon
{
    public class AreaWorkAnimatorController : IconAnimatorController
    {
        [SerializeField] private Sprite noAssignedWorkersIcon;
        [SerializeField] private Sprite nightIcon;
        
        [SerializeField] private float noWorkersScaleMultiplier;
        [SerializeField] private float nightScaleMultiplier;
        
        public Sequence PlayNoAssignedWorkersIconAnimation()
        {
            return PlayWarningAnim(noAssignedWorkersIcon, noWorkersScaleMultiplier);
        }

        public Sequence PlayNightIconAnimation()
        {
            return PlayWarningAnim(nightIcon, nightScaleMultiplier);
        }

        protected override Color GetBaseIconColor()
        {
            return mapIcon.IconColor;
        }

        protected override Sprite GetBaseIconSprite()
        {
            return mapIcon.BaseSprite;
        }

        /// <summary>
        /// The area icon is never hidden on reset; PlayBackToDefaultStateAnim always animates back
        /// to the base sprite.
        /// </summary>
        protected override bool GetBaseVisibilityStatus()
        {
            return true;
        }
    }
}
