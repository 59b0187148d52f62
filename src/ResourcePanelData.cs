/*
 * Asset describing the groups of a resource panel. Each ResourcePanelGroup carries translation
 * ids, a group type, an icon, a controller prefab, the resources it shows with an optional
 * representative subset, and an alignment. GetGroup finds a group by type in the serialized list.
 */
using System.Collections.Generic;
using Data.Resorces;
using UI;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "ResourcePanelData", menuName = "ScriptableObject/UI/ResourcePanelData")]
public class ResourcePanelData : ScriptableObject
{
    [System.Serializable]
    public struct ResourcePanelGroup
    {
        [Temp.CollectId("resource_groups")]
        [SerializeField] private string translationName;

        [Temp.CollectId("ui_tooltip")]
        [SerializeField] private string translationTooltip;

        [SerializeField] private ResourcesGroupType groupType;
        [SerializeField] private Sprite groupIcon;
        [SerializeField] private ResourcePanelGroupController panelGroupPrefab;
        [SerializeField] private bool useRepresentativeResources;
        [SerializeField] private ResourceData[] representativeResources;
        [SerializeField] private ResourceData[] resources;
        
        [SerializeField] private bool useDefaultAlignment;
        [SerializeField] private Alignment alignment;
        
        public ResourcesGroupType GroupType => groupType;
        public string NameId => translationName;
        public string ToolitpId => translationTooltip;
        public Sprite GroupIcon => groupIcon;
        public ResourcePanelGroupController PanelGroupPrefab => panelGroupPrefab;
        public bool UseRepresentativeResources => useRepresentativeResources;
        public readonly ResourceData[] RepresentativeResources => representativeResources;
        public readonly ResourceData[] Resources => resources;
        /// <summary>
        /// When useDefaultAlignment is set, Left is returned whatever alignment holds.
        /// </summary>
        public Alignment Alignment => useDefaultAlignment ? Alignment.Left : alignment;
    }

    public enum ResourcesGroupType
    {
        Food,
        Ammo,
        Weapons,
        Fuel,
        Construction,
        Materials
    }

    public enum Alignment
    {
        Left,
        Right,
        Center
    }

    [SerializeField] private List<ResourcePanelGroup> resourceGroups;

    public List<ResourcePanelGroup> ResourceGroups => resourceGroups;

    /// <summary>
    /// Scans in list order and returns a copy of the first group with the given type.
    /// </summary>
    public ResourcePanelGroup GetGroup(ResourcesGroupType resourcesGroupType)
    {
        for (var i = 0; i < resourceGroups.Count; i++)
        {
            var group = resourceGroups[i];
            if (group.GroupType == resourcesGroupType)
            {
                return resourceGroups[i];
            }
        }

        // Fallback default struct: null ids, arrays and prefab, Alignment Left, and GroupType Food
        // (the enum's zero value). GroupType alone therefore cannot tell a miss from a real Food
        // group.
        return new ResourcePanelGroup();
    }
}
