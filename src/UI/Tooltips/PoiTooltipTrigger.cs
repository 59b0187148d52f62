/*
 * Feeds a resource tooltip with a point-of-interest group's short name and the resource types
 * found in that group's buildings. The tooltip appears when the pointer hovers the trigger's
 * collider. SetPoiArchetypeData fills the two fields. Show later passes them to the serialized
 * poiTooltipResource, then lets the base trigger display the tooltip, so the data should be set
 * before the first hover.
 */
using Gameplay.GameResources;
using MapOperator.Runtime.Utils.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Tooltips
{
    public class PoiTooltipTrigger : TooltipTriggerNonUI
    {
        [SerializeField]
        private PoiTooltipResourceData poiTooltipResource;

        private string _groupName;
        /// <summary>
        /// Reused across calls: SetPoiArchetypeData clears and refills it rather than allocating a
        /// new list.
        /// </summary>
        private List<ResourceID> _resourcesToFind = new List<ResourceID>();

        public void SetPoiArchetypeData(ScriptableObjectScripts.Containers.GameplayPoiGroup poiGroup)
        {
            // A null group resets the name to empty and clears the resource list, so the tooltip
            // shows no stale data.
            if (poiGroup == null)
            {
                SetDefaultArchetypeData();
                return;
            }

            _groupName = ParseBasicGroupName(poiGroup.Name);
            if (_resourcesToFind.Count > 0)
            {
                _resourcesToFind.Clear();
            }
            for (int i = 0; i < poiGroup.ResourcesInBuildings.Length; i++)
            {
                _resourcesToFind.Add(poiGroup.ResourcesInBuildings[i].ResourceType);
            }
        }

        private void SetDefaultArchetypeData()
        {
            _groupName = string.Empty;
            _resourcesToFind.Clear();
        }

        public void SetActiveState(bool active) => gameObject.SetActive(active);

        protected override void Show()
        {
            // The tooltip is suppressed when the pointer is over a UI object and the trigger lies
            // inside the map bounds, measured on the X-Z plane.
            if(triggerCollider != null && EventSystem.current && EventSystem.current.IsPointerOverGameObject())
            {
                if(MapEssentials.Map.Bound.Contains(transform.position.ToVector2XZ()))
                {
                    return;
                }
            }

            poiTooltipResource.SetTooltipData(_groupName, _resourcesToFind);
            base.Show();
        }

        /// <summary>
        /// Overridden empty, so the base class's OnValidate logic does not run for this component.
        /// </summary>
        protected override void OnValidate() { }

        /// <summary>
        /// Scans for underscores and cuts just before the second one, so "Poi_Farm_03" gives
        /// "Poi_Farm". A name with fewer than two underscores is returned unchanged.
        /// </summary>
        private string ParseBasicGroupName(string groupName)
        {
            int appearncesCount = 0;
            for (int i = 0; i < groupName.Length; i++)
            {
                if (groupName[i] == '_')
                {
                    appearncesCount++;
                    if (appearncesCount == 2)
                    {
                        return groupName.Substring(0, i);
                    }
                }
            }
            return groupName;
        }
    }
}
