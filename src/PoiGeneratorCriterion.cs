/*
 * Abstract base for building-selection rules used in POI generation. Subclasses pick buildings to
 * generate or remove relative to an HQ position and define EvaluateCandidate. This class holds the
 * shared distance and tag settings and supplies exclusion by tag.
 */
using System.Collections.Generic;
using Gameplay.Buildings;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using UnityEngine;

public abstract class PoiGeneratorCriterion : ScriptableObject
{
    [SerializeField] protected bool useMinDistance = true;
    [SerializeField] protected float minDistanceFromHq;
    [SerializeField] protected bool useTagFilters;
    [SerializeField] protected OsmTag[] tagFilters; 

    public abstract List<Building> SelectCandidatesToGenerate(IReadOnlyList<Building> excludedCandidates, int count, Vector3 hqPosition);
    public abstract List<Building> SelectCandidatesToRemove(IEnumerable<Building> excludedCandidates, int count, Vector3 hqPosition);
    protected abstract bool EvaluateCandidate(Building building);

    /// <summary>
    /// Removes, in place, every building that has at least one POI matching any tag filter.
    /// Iterating from the end keeps the indexes of unvisited entries valid after a removal.
    /// </summary>
    protected virtual void FilterCandidatesByTags(List<Building> filteredCandidates)
    {
        for (int i = filteredCandidates.Count - 1; i >= 0; i--)
        {
            var building = filteredCandidates[i];
            
            for (int j = 0; j < building.PointsOfInterest.Count; j++)
            {
                PoiData poiData = building.PointsOfInterest[j];
                
                if (!ContainsTag(poiData)) 
                    continue;
                
                filteredCandidates.Remove(building);
                break;
            }
        }
    }
    
    private bool ContainsTag(PoiData poiData)
    {
        for (int i = 0; i < tagFilters.Length; i++)
        {
            // A filter matches only when the key exists and its value is equal, so key k with
            // value a does not match a POI tagged k=b.
            if (poiData.Tags.ContainsKey(tagFilters[i].Key) && poiData.Tags[tagFilters[i].Key] == tagFilters[i].Value)
                return true;
        }

        return false;
    }
}
