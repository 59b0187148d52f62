/*
 * Defines a config asset, created from the Configs/UI editor menu, that holds a serialized list of
 * point-of-interest filter groups. Each group pairs an archetype with an icon and two on/off
 * flags. Readers get the list only through the read-only FilterPoiGroups view.
 */
using System;
using System.Collections.Generic;
using Gameplay.ObjectOnMap.POI;
using JutsuGamesConfig.Runtime;
using UnityEngine;

[Serializable]
public struct FilterPoiGroupData
{
    [SerializeField] private PoiArchetype archetype;
    [SerializeField] private Sprite iconSprite;
    [SerializeField] private bool active;
    [SerializeField] private bool activeOnStart;
    
    public readonly PoiArchetype Archetype => archetype;
    public readonly Sprite IconSprite => iconSprite;
    public readonly bool Active => active;
    public readonly bool ActiveOnStart => activeOnStart;
}


[CreateAssetMenu(menuName = "Configs/UI/FilterPOIConfig", fileName = "FilterPOIConfig")]

public class FilterPOIConfig : Config
{
    public IReadOnlyList<FilterPoiGroupData> FilterPoiGroups => filterPoiGroups;

    [SerializeField] private List<FilterPoiGroupData> filterPoiGroups = new List<FilterPoiGroupData>();
}
