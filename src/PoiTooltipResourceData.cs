/*
 * Runtime tooltip data for a POI group: SetTooltipData stores a group name and replaces the
 * contents of the Resources list. Unity serializes neither member (one is a readonly field, the
 * other an auto-property), so both values live only in memory.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using UnityEngine;

[CreateAssetMenu(fileName = "PoiTooltipResourceData", menuName = "ScriptableObject/UI/PoiTooltipResourceData")]
public class PoiTooltipResourceData : ScriptableObject
{
    public readonly List<ResourceID> Resources = new List<ResourceID>();
    public string GroupName { get; private set; }

    public void SetTooltipData(string name, IList<ResourceID> poiGroups)
    {
        SetGroupName(name);
        SetResources(poiGroups);
    }

    private void SetResources(IList<ResourceID> poiGroups)
    {
        if (Resources is null)
            return;

        Resources.Clear();

        // Null or empty input leaves Resources cleared rather than unchanged.
        if (poiGroups is null || poiGroups.Count == 0)
            return;

        Resources.AddRange(poiGroups);
    }

    private void SetGroupName(string name)
    {
        GroupName = name;
    }
}
