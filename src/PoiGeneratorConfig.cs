/*
 * Config for POI generation: a map icon prefab, two flags and a list of per-archetype rules. Each
 * PoiTypeGeneration holds an archetype string, an optional tag to add, a min/max building zone
 * area range and an optional PoiGeneratorCriterion that selects buildings.
 */
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Data;
using UI.MapIcons;
using UnityEngine;

[CreateAssetMenu(menuName = "SELROZO/POI/PoiGenerator/Config", fileName = "PoiGeneratorConfig")]
public class PoiGeneratorConfig : Config
{
    public PoiMapIcon PoiMapIconPrefab;

    [SerializeField] private List<PoiTypeGeneration> poiGenerations;
    [SerializeField] private bool onlyDefaultPoiCandidate = true;
    [SerializeField] private bool onlyNonRecommendedLocation = true;

    public List<PoiTypeGeneration> Generations => poiGenerations;
    public bool OnlyDefaultPoiCandidate => onlyDefaultPoiCandidate;
    public bool OnlyNonRecommendedLocation => onlyNonRecommendedLocation;
}

[System.Serializable]
public class PoiTypeGeneration
{
    [System.Serializable]
    public struct TagToAdd
    {
        public string Key;
        public string Value;
        /// <summary>
        /// True when either Key or Value is null or empty, so a half-filled tag counts as no tag.
        /// </summary>
        public readonly bool IsEmpty => string.IsNullOrEmpty(Key) || string.IsNullOrEmpty(Value);
    }

    [SerializeField] private string poiArchetype;
    [SerializeField] private TagToAdd tagToAdd;
    [SerializeField] private int minBuildingZoneArea;
    [SerializeField] private int maxBuildingZoneArea;
    [SerializeField] private PoiGeneratorCriterion generationCriterion;

    public string ArchetypePrefix => poiArchetype;
    public TagToAdd Tag => tagToAdd;
    public int MinBuildings => minBuildingZoneArea;
    public int MaxBuildings => maxBuildingZoneArea;
    public PoiGeneratorCriterion GeneratorCriterion => generationCriterion;
    
    /// <summary>
    /// Unity's overloaded != also treats a missing or destroyed asset reference as null.
    /// </summary>
    public bool HasCriterion => generationCriterion != null;
    public bool HasTagToAdd => !tagToAdd.IsEmpty;
    /// <summary>
    /// True when the range is ordered. For example, min 3 and max 5 give true, min 5 and max 3 give
    /// false, and equal values give true.
    /// </summary>
    public bool ShouldRemove => maxBuildingZoneArea >= minBuildingZoneArea;

    private bool ValidateMinMaxBuildingsValues(int value)
    {
        // The result depends only on the stored min and max; the value argument is not read.
        return ShouldRemove;
    }
}
