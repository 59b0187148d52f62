/*
 * Animates the map icon of a vehicle under repair. Its warnings are missing workers and a missing
 * resource, with the resource sprite looked up from the shared resources container. Reset always
 * brings the icon back to the map icon's own sprite and colour.
 */
using DG.Tweening;
using Gameplay.GameResources;
using UnityEngine;

namespace UI.StructureIcon
{
    public class VehicleInRepairIconAnimatorController : IconAnimatorController
    {
        [SerializeField] private Sprite noAssignedWorkersIcon;

        [SerializeField] private float noWorkersScaleMultiplier;
        [SerializeField] private float noResScaleMultiplier;

        protected override Color GetBaseIconColor()
        {
            return mapIcon.IconColor;
        }

        protected override Sprite GetBaseIconSprite()
        {
            return mapIcon.BaseSprite;
        }

        public Sequence PlayNoAssignedWorkersIconAnimation()
        {
            return PlayWarningAnim(noAssignedWorkersIcon, noWorkersScaleMultiplier);
        }

        public Sequence PlayNoResourcesIconAnimation(ResourceID resource)
        {
            return PlayWarningAnim(GetResourcesSprite(resource), noResScaleMultiplier);
        }

        private Sprite GetResourcesSprite(ResourceID resource)
        {
            return Data.Resorces.ResourcesDataContainer.Instance.GetResourcesSprite(resource);
        }

        /// <summary>
        /// The repair icon always stays visible on reset.
        /// </summary>
        protected override bool GetBaseVisibilityStatus()
        {
            return true;
        }
    }
}
