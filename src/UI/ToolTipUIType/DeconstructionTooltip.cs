/*
 * Tooltip that lists what deconstructing a Structure would return and keeps the list current as
 * the structure's health changes. Init must run before Show. Show builds the resource sequence,
 * draws it and subscribes to OnHealthUpdated. Hide unsubscribes. Subclasses change the listed
 * resources by overriding GetProfitResources.
 */
using System.Collections.Generic;
using Data.Resorces;
using Gameplay.Rebuilding;
using LEManager = Language.LEManager;

namespace UI.ToolTipUIType
{
    public class DeconstructionTooltip : DescWithResourcesTooltip
    {
        protected Structure Structure;
        protected ResourcesDataContainer ResourcesDataContainer;

        public void Init(Structure structure, ResourcesDataContainer resourcesDataContainer)
        {
            Structure = structure;
            ResourcesDataContainer = resourcesDataContainer;
        }

        /// <summary>
        /// Uses UIElementID directly as the localization key for the header.
        /// </summary>
        protected override void Show(UI.Tooltips.EToolTipCursorAnchor tooltipAnchor)
        {
            headerLabel.text = LEManager.Get(UIElementID);
            descriptionLabel.text = LEManager.Get(descriptionKey);

            UpdateData(GetProfitResources());

            resourcesGroup.ReturnToDefault();
            resourcesGroup.SetData(CustomCanvas.CanvasDescription.TypeResourcesShow.None, _resources);

            // Structures without a Health component get a single snapshot with no live updates.
            if (Structure.Health != null)
            {
                Structure.Health.OnHealthUpdated += HandleHealthUpdated;
            }
        }

        public override void Hide(bool canShowLog = true)
        {
            base.Hide(canShowLog);

            if (Structure != null && Structure.Health != null)
            {
                Structure.Health.OnHealthUpdated -= HandleHealthUpdated;
            }
        }

        /// <summary>
        /// _resources is refreshed on every health change, but the rows are redrawn only while the
        /// tooltip is active in the hierarchy.
        /// </summary>
        private void HandleHealthUpdated()
        {
            UpdateData(GetProfitResources());

            if (gameObject.activeInHierarchy)
            {
                resourcesGroup.SetData(CustomCanvas.CanvasDescription.TypeResourcesShow.None, _resources);
            }
        }

        /// <summary>
        /// Maps each resource type to its ResourceData through the container supplied in Init and
        /// keeps each quantity unchanged.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<ResourceData, float>> GetProfitResources()
        {
            foreach (var deconstruction in Structure.GetPossibleDeconstructionProfit())
            {
                var rType = deconstruction.Key;
                var rQuantity = deconstruction.Value;
                var rData = ResourcesDataContainer.GetResourceDataByType(rType);
                yield return new KeyValuePair<ResourceData, float>(rData, rQuantity);
            }
        }
    }
}
