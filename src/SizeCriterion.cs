/*
 * Size-based criterion for choosing POI buildings: a building qualifies when its surface and
 * height both fall strictly inside the base ranges, or both inside ranges widened by the extended
 * values. For generation, it optionally drops buildings too close to the HQ and those excluded by
 * tag filters, sorts the rest with BuildingDistanceToHqComparer and takes qualifying buildings in
 * that order. It then tops up the result with the largest remaining buildings by volume. For
 * removal, it takes buildings that do not qualify, using the opposite comparer order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Buildings;
using MapEssentials.Extensions;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.MapObjects;
using UnityEngine;
using MapOperator.Runtime.Utils.Extensions;
using Building = Gameplay.Buildings.Building;

[CreateAssetMenu(menuName = "SELROZO/POI/PoiGenerator/Criteria", fileName = "SizeCriterion")]
public class SizeCriterion : PoiGeneratorCriterion
{
    [SerializeField] private float minSurface;
    [SerializeField] private float maxSurface;
    [SerializeField] private float extenedMinSurface;
    [SerializeField] private float extenedMaxSurface;
    [SerializeField] private float minHeight;
    [SerializeField] private float maxHeight;
    [SerializeField] private float extendedMinHeight;
    [SerializeField] private float extendedMaxHeight;

    /// <summary>
    /// Working list shared by SelectCandidatesToGenerate and its helpers during one call; it is set
    /// to null when the call runs to the end.
    /// </summary>
    private List<Building> buildingsCopy;
    private float squaredMinDistanceFromHq;

    public override List<Building> SelectCandidatesToGenerate(IReadOnlyList<Building> buildings, int neededCandidatesCount, Vector3 hqPosition)
    {
        List<Building> resultBuildings = new List<Building>(neededCandidatesCount);
        // Must be computed before the Where filter below, which reads this field. Comparing
        // squared values avoids a square root; for example, a distance of 10 becomes 100.
        squaredMinDistanceFromHq = minDistanceFromHq * minDistanceFromHq;

        if (useMinDistance)
        {
            buildingsCopy = new List<Building>(buildings.Where(b => HasMinDistanceToHq(b, hqPosition)));
        }
        else
        {
            buildingsCopy = new List<Building>(buildings);
        }

        if (useTagFilters)
            FilterCandidatesByTags(buildingsCopy);

        buildingsCopy.Sort(new BuildingDistanceToHqComparer(hqPosition, true));
        
        for (var i = 0; i < buildingsCopy.Count; i++)
        {
            var building = buildingsCopy[i];
            var isCandidateFound = EvaluateCandidate(building);

            if (isCandidateFound)
            {
                resultBuildings.Add(building);
                buildingsCopy.Remove(building);
                // Removing shifts the next building into index i, so stepping back keeps it from
                // being skipped.
                i--;
            }

            if (resultBuildings.Count == neededCandidatesCount)
                return resultBuildings;
        }

        // Reached when fewer than the needed count qualified. The top-up draws only from buildings
        // that failed EvaluateCandidate, because matches were removed from buildingsCopy.
        SelectLargestByDistance(buildingsCopy, resultBuildings);
        buildingsCopy.Clear();
        buildingsCopy = null;

        return resultBuildings;
    }

    private void SelectLargestByDistance(List<Building> buildings, List<Building> candidates)
    {
        foreach (var building in buildings.OrderByDescending(b => b.RawBuilding.Data.GetVolume()))
        {
            candidates.Add(building);

            // Capacity was set to the requested count when the list was created, so this stops
            // once that many candidates are held.
            if (candidates.Count == candidates.Capacity)
                return;
        }
    }

    public override List<Building> SelectCandidatesToRemove(IEnumerable<Building> buildings, int neededCandidatesCount, Vector3 hqPosition)
    {
        var candidates = new List<Building>(neededCandidatesCount);

        var buildingsCopy = new List<Building>(buildings);
        buildingsCopy.Sort(new BuildingDistanceToHqComparer(hqPosition, false));

        for (var i = 0; i < buildingsCopy.Count; i++)
        {
            var building = buildingsCopy[i];
            var isCandidateFound = EvaluateCandidate(building) == false;

            if (isCandidateFound)
            {
                candidates.Add(building);
            }

            if (candidates.Count == neededCandidatesCount)
            {
                break;
            }
        }

        return candidates;
    }

    protected override bool EvaluateCandidate(Building candidate)
    {
        var surface = (float)candidate.RawBuilding.Data.Surface;
        var height = candidate.RawBuilding.Height;

        // Each clause checks surface and height against the same band. For example, a surface
        // range of 100..200 widened by 20 and 50 gives an extended range of 80 < s < 250.
        return (SurfaceMatch(surface) && HeightMatch(height)) || (SurfaceMatch(surface, true) && HeightMatch(height, true));
    }

    private bool HeightMatch(float height, bool extended = false)
    {
        if (extended)
        {
            return minHeight - extendedMinHeight < height && height < maxHeight + extendedMaxHeight;
        }

        return minHeight < height && height < maxHeight;
    }

    private bool SurfaceMatch(float surface, bool extended = false)
    {
        if (extended)
        {
            return minSurface - extenedMinSurface < surface && surface < maxSurface + extenedMaxSurface;
        }

        return minSurface < surface && surface < maxSurface;
    }

    private bool HasMinDistanceToHq(Building building, Vector3 hqPosition)
    {
        var rect = building.RawBuilding.AABB;

        // Compares the AABB's position with the HQ position projected onto the XZ plane.
        return (DistanceSquaredXZ(rect.position, hqPosition.ToVector2XZ()) >= squaredMinDistanceFromHq);
    }

    private float DistanceSquaredXZ(Vector2 a, Vector2 b) => (b - a).sqrMagnitude;
}
