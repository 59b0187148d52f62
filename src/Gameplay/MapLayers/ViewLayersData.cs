/*
 * Holds one on/off status per view layer group and answers queries about groups and the specific
 * layer types they contain. Lookups are linear scans over the status array, and the first matching
 * entry decides the answer.
 */
using System;
using ScriptableObjectScripts.UI;
using Serialization;

namespace Gameplay.MapLayers
{
    [Serializable]
    public class ViewLayersData
    {
        public ViewLayerGroupStatus[] ViewLayerGroupsStatuses
        {
            get {
                return _viewLayerGroupsStatuses;
            }
        }

        private ViewLayerGroupStatus[] _viewLayerGroupsStatuses;

        public ViewLayersData(ViewLayerGroup[] viewLayerGroups)
        {
            _viewLayerGroupsStatuses = new ViewLayerGroupStatus[viewLayerGroups.Length];
            for (int i = 0; i < viewLayerGroups.Length; i++)
            {
                _viewLayerGroupsStatuses[i] = new ViewLayerGroupStatus(viewLayerGroups[i]);
                // Each group starts from its ShouldBeActiveOnStart flag.
                _viewLayerGroupsStatuses[i].status = viewLayerGroups[i].ShouldBeActiveOnStart;
            }
        }

        public ViewLayersData(ViewLayerGroupStatus[] viewLayerGroupsStatuses)
        {
            // Stores the given array reference itself, so edits made through either side affect
            // both.
            _viewLayerGroupsStatuses = viewLayerGroupsStatuses;
        }

        public bool IsLayerGroupActive(ViewLayerGroupId layerGroupId)
        {
            foreach (ViewLayerGroupStatus viewLayerGroup in _viewLayerGroupsStatuses)
            {
                if (viewLayerGroup.Id == layerGroupId)
                {
                    return viewLayerGroup.status;
                }
            }

            // An unknown group id reads as inactive.
            return false;
        }

        public bool IsSpecificLayerActive(SpecificViewLayerType specificLayer)
        {
            // If several groups list the same specific type, the first group in array order
            // decides, even when a later one is on.
            foreach (ViewLayerGroupStatus viewLayerGroup in _viewLayerGroupsStatuses)
            {
                foreach (SpecificViewLayerType specificViewLayerType in viewLayerGroup.SpecificViewLayerTypes)
                {
                    if (specificViewLayerType == specificLayer)
                    {
                        return viewLayerGroup.status;
                    }
                }
            }

            return false;
        }

        public void SetGroupLayerStatus(ViewLayerGroupId viewLayerGroupId, bool status)
        {
            // Every entry with that id is set, and an unknown id changes nothing.
            foreach (ViewLayerGroupStatus viewLayerGroup in _viewLayerGroupsStatuses)
            {
                if (viewLayerGroup.Id == viewLayerGroupId)
                {
                    // Assigning through the foreach variable changes the array entry, which works
                    // because ViewLayerGroupStatus is a reference type.
                    viewLayerGroup.status = status;
                }
            }
        }

        public ViewLayersData GetCopy(ViewLayerGroup[] viewLayerGroups)
        {
            // The copy starts from the groups' defaults, so statuses for ids that are not among
            // the given groups are dropped.
            ViewLayersData copy = new ViewLayersData(viewLayerGroups);

            foreach (ViewLayerGroupStatus status in _viewLayerGroupsStatuses)
            {
                copy.SetGroupLayerStatus(status.Id, status.status);
            }

            return copy;
        }
    }
}
