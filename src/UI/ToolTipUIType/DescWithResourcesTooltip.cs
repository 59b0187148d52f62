/*
 * Base tooltip for a header, a description and a row of resources. UpdateData only stores the
 * sequence. The next Show localizes UIElementID as the header and descriptionKey as the
 * description, then draws the stored resources.
 */
using System.Collections.Generic;
using CustomCanvas.CanvasDescription;
using Data.Resorces;
using TMPro;
using UnityEngine;
using LEManager = Language.LEManager;

namespace UI.ToolTipUIType
{
    public class DescWithResourcesTooltip : UI.Tooltips.TooltipUI
    {
        [SerializeField]
        protected ResourcesGroup resourcesGroup;
        [SerializeField]
        protected TextMeshProUGUI headerLabel;
        [SerializeField]
        protected TextMeshProUGUI descriptionLabel;
        [SerializeField]
        protected string descriptionKey;

        /// <summary>
        /// Kept as the caller passed it, so a lazy sequence is evaluated only when consumed.
        /// </summary>
        protected IEnumerable< KeyValuePair<ResourceData, float>> _resources;

        protected override void Show(UI.Tooltips.EToolTipCursorAnchor tooltipAnchor)
        {
            headerLabel.text = LEManager.Get(UIElementID);
            descriptionLabel.text = LEManager.Get(descriptionKey);

            resourcesGroup.ReturnToDefault();
            resourcesGroup.SetData(TypeResourcesShow.None, _resources);
        }

        /// <summary>
        /// Nothing is redrawn here; the new data appears on the next Show.
        /// </summary>
        public void UpdateData(IEnumerable<KeyValuePair<ResourceData, float>> resources)
        {
            _resources = resources;
        }
    }
}
