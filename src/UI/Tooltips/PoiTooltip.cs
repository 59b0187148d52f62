/*
 * Tooltip for a point of interest. On Show it sets the title from the element id and fills one
 * group row per resource in the serialized resource data. Rows from earlier shows are reused, and
 * new ones are created only when more are needed. With no resources, every row, the separator and
 * the group name are hidden. The height is set to the title height plus the groups container
 * height, computed on Start and again whenever the resource count changes.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tooltips
{
    public class PoiTooltip : TooltipUI
    {
        public const string defaultBuildingTooltipID = "POITooltip.default";
        public const string defaultTileTooltipID = "POITooltip.defaultTile";
        public const string baseTooltipID = "POITooltip.base";

        private const string gameplayGroupPrefix = "POITooltip.";
        
        [Header("PoiTooltip")]
        [SerializeField] TextMeshProUGUI title;
        [SerializeField] TextMeshProUGUI poiGroupName;
        [SerializeField] Image titleSeparator;
        [SerializeField] PoiGroupUI groupUIPrefab;
        [SerializeField] RectTransform groupsContainerRect;
        [SerializeField] RectTransform titleRect;
        [SerializeField] RectTransform trianglesParentRect;
        [SerializeField] PoiTooltipResourceData _poiTooltipResource;
        [SerializeField] Data.Resorces.ResourcesDataContainer resourcesDataContainer;

        private RectTransform _poiTooltipRect;

        /// <summary>
        /// Resource count at the last height calculation. It starts at 0, which matches the layout
        /// computed in Start.
        /// </summary>
        int resCount = 0;

        /// <summary>
        /// Pool of rows that only grows; rows beyond the current resource count are hidden rather
        /// than destroyed.
        /// </summary>
        List<PoiGroupUI> groups = new List<PoiGroupUI>();

        void Start()
        {
            SetHeight();
        }

        public override void Show(string uiElementID, EToolTipCursorAnchor tooltipAnchor)
        {
            base.Show(uiElementID, tooltipAnchor);
            // The rows come from the serialized resource data, not from the element id that was
            // passed in.
            PrepareUiGroups(_poiTooltipResource.Resources);
            // A null id falls back to an empty key.
            title.text = LEManager.Get(uiElementID ?? "");
        }
        void PrepareUiGroups(List<ResourceID> resources)
        {
            if (resources.Count > 0)
            {
                if (resources.Count > groups.Count)
                {
                    // For example, 3 resources and 1 existing row means 2 new rows are
                    // instantiated into the container.
                    int n = resources.Count - groups.Count;
                    for (int i = 0; i < n; i++)
                    {
                        groups.Add(Instantiate(groupUIPrefab, groupsContainerRect));
                    }
                }

                for (int i = 0; i < groups.Count; i++)
                {
                    if (i < resources.Count)
                    {
                        var depositResource = resourcesDataContainer.GetResourceDataByType(resources[i]);
                        // Each row gets the resource's display name and UI sprite, looked up by
                        // resource id.
                        groups[i].Init(depositResource.GetName(), depositResource.SpriteUI);
                        groups[i].Show();
                    }
                    else
                    {
                        groups[i].Hide();
                    }
                }
                SetSeparatorVisibility(true);
                // The group name key is the "POITooltip." prefix followed by the data's GroupName.
                poiGroupName.text = LEManager.Get(gameplayGroupPrefix + _poiTooltipResource.GroupName);
                poiGroupName.gameObject.SetActive(true);
            }
            else
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    groups[i].Hide();
                }
                SetSeparatorVisibility(false);
                poiGroupName.gameObject.SetActive(false);
            }

            // Relayout happens only when the count changes, so new names or sprites with the same
            // count keep the previous height.
            if (resCount != resources.Count)
            {
                resCount = resources.Count;
                SetHeight();
            }
        }

        void SetSeparatorVisibility(bool visible)
        {
            // The assignment is skipped when the separator already has the requested state.
            if (titleSeparator.enabled == visible)
            {
                return;
            }
            titleSeparator.enabled = visible;
        }

        void SetHeight()
        {
            if (_poiTooltipRect == null)
            {
                _poiTooltipRect = GetComponent<RectTransform>();
            }

            groupsContainerRect.ForceUpdateRectTransforms();
            // Forcing a layout rebuild makes sizeDelta reflect the current rows and title before
            // it is read below.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(groupsContainerRect);

            titleRect.ForceUpdateRectTransforms();
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(titleRect);

            // The tooltip's total height is the title height plus the groups container height.
            _poiTooltipRect.SetHeightY(titleRect.sizeDelta.y + groupsContainerRect.sizeDelta.y);
        }
    }
}
