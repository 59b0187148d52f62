/*
 * Adds and removes points of interest on buildings so that each configured archetype moves toward
 * its minimum and maximum counts. While buildings are added, abandoned interactable buildings are
 * pooled as tagging candidates, and buildings already carrying a matching gameplay POI are
 * recorded per archetype prefix. The first FirstHqAdaptedSignal runs every configured generation
 * once, with the HQ position passed to criterion picks, and then drops the pool and the records.
 * When OnlyNonRecommendedLocation is set, loading a suggested or saved map detaches every handler
 * instead, so generation does not run.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.ObjectOnMap.POI;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Signals;
using JetBrains.Annotations;
using MapEssentials;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.Containers;
using UnityEngine;
using Zenject;

/// <summary>
/// Generate POI's
/// </summary>
[UsedImplicitly]
public class PoiGenerator
{
    private const string LogPrefix = "[POI Generator] ";
    
    private readonly PoiGeneratorConfig _config;
    /// <summary>
    /// Tag key used when choosing POIs to remove: a building with any POI lacking this key is
    /// picked before any criterion or random pick.
    /// </summary>
    private readonly string noNameTag = "name";
    private Map _map;
    private SignalBus _signalBus;
    private BuildingsController _buildingsController;
    private PoiController _poiController;
    /// <summary>
    /// The pool of tagging candidates. The list and the set always hold the same buildings: the set
    /// rejects duplicates and answers Contains, and the list serves indexed and random picks. Both
    /// start as null.
    /// </summary>
    private List<Building> _selectedBuildings;
    private HashSet<Building> _selectedBuildingsSet;
    /// <summary>
    /// One occurrence container per generation, keyed by its ArchetypePrefix. It is set to null
    /// after generation, or after a suggested or saved map loads.
    /// </summary>
    private Dictionary<string, ArchetypeOccurenceContainer> _archetypesBuildingsOccurrences;

    public PoiGenerator(
        Map map,
        SignalBus signalBus,
        BuildingsController buildingsController,
        PoiController poiController,
        PoiGeneratorConfig config)
    {
        _config = config;
        _map = map;

        if (_config.OnlyNonRecommendedLocation)
        {
            _map.OnLoaded += OnMapLoaded;
        }
        
        _signalBus = signalBus;
        // This signal starts generation. The handler unsubscribes itself, so generation runs once.
        _signalBus.Subscribe<FirstHqAdaptedSignal>(OnHqAdaptedSignal);

        _buildingsController = buildingsController;
        _buildingsController.BuildingAdded += OnBuildingAdded;
        _buildingsController.BuildingRemoved += RemoveSelectedBuilding;

        _poiController = poiController;

        InitArchetypeOccurencesDictonary();
    }
    
    private void OnBuildingAdded(Building building)
    {
        // The first added building creates the pool, because nothing else does.
        _selectedBuildings ??= new List<Building>();
        _selectedBuildingsSet ??= new HashSet<Building>();

        if (CheckBuildingCacheConditions(building))
        {
            AddSelectedBuilding(building);
        }

        // This check is independent of the pool check. With OnlyDefaultPoiCandidate off, a
        // building that has POIs can be both pooled and counted.
        if (CanCheckArchetypesOccurence(building))
        {
            CheckGameplayArchetypesOccurences(building);
        }
    }

    private void AddSelectedBuilding(Building building)
    {
        // The set's Add returns false for a building that is already pooled, which keeps the list
        // free of duplicates.
        if(_selectedBuildingsSet.Add(building))
        {
            _selectedBuildings.Add(building);
        }
    }

    private void RemoveSelectedBuilding(Building building)
    {
        if(_selectedBuildingsSet.Remove(building))
        {
            _selectedBuildings.Remove(building);
        }
    }

    private void ClearSelectedBuilding()
    {
        _selectedBuildings.Clear();
        _selectedBuildingsSet.Clear();
        _selectedBuildings = null;
        _selectedBuildingsSet = null;
    }

    private void OnHqAdaptedSignal(FirstHqAdaptedSignal signal)
    {
        _signalBus.Unsubscribe<FirstHqAdaptedSignal>(OnHqAdaptedSignal);

        // From this point, removals reported by the controller no longer shrink the pool.
        // BuildingAdded stays hooked until StartGenerator finishes.
        _buildingsController.BuildingRemoved -= RemoveSelectedBuilding;

        StartGenerator(signal.Hq.Position);
    }

    private void OnMapLoaded(Map map)
    {
        // For any other map the handler returns and stays subscribed, so the check runs again on
        // every load.
        if (!map.IsSuggested && !Map.LoadedFromSave)
        {
            return;
        }

        // With these handlers and the signal detached, the HQ signal can no longer start
        // generation for this instance.
        _buildingsController.BuildingAdded -= OnBuildingAdded;
        _buildingsController.BuildingRemoved -= RemoveSelectedBuilding;

        _signalBus.Unsubscribe<FirstHqAdaptedSignal>(OnHqAdaptedSignal);
        
        map.OnLoaded -= OnMapLoaded;

        _archetypesBuildingsOccurrences.Clear();
        _archetypesBuildingsOccurrences = null;
    }
    
    private void InitArchetypeOccurencesDictonary()
    {
        _archetypesBuildingsOccurrences = new Dictionary<string, ArchetypeOccurenceContainer>(_config.Generations.Count);

        for(int i = 0; i < _config.Generations.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so each generation needs a distinct
            // ArchetypePrefix.
            _archetypesBuildingsOccurrences.Add(_config.Generations[i].ArchetypePrefix, new ArchetypeOccurenceContainer());
        }
    }

    private void StartGenerator(Vector3 hqPosition)
    {
        // Generations run in config order and share one pool. A building that an earlier
        // generation tags is already out of the pool when later generations run.
        for (int i = 0; i < _config.Generations.Count; i++)
        {
            DoGeneration(_config.Generations[i], hqPosition);
        }

        _buildingsController.BuildingAdded -= OnBuildingAdded;
        
        _archetypesBuildingsOccurrences.Clear();
        _archetypesBuildingsOccurrences = null;

        ClearSelectedBuilding();
    }

    private void DoGeneration(PoiTypeGeneration generation, Vector3 hqPosition)
    {
        LogPrinter.PrintLogEditorOrDevBuild("Type(ArchetypePrefix):" + generation.ArchetypePrefix, LogPrefix);
        
        // The count is read once. The removal check below compares MaxBuildings with this value,
        // taken before any tagging in this call.
        int archetypeCount = _archetypesBuildingsOccurrences[generation.ArchetypePrefix].Count;

        if (generation.HasTagToAdd
            && archetypeCount < generation.MinBuildings)
        {
            int toGenerateQuantity;
            
            // When MinBuildings exceeds the pool size, the shortfall is capped at the pool size:
            // MinBuildings 5, 1 existing and 3 pooled gives 3. Otherwise it is the shortfall:
            // MinBuildings 5, 2 existing and 10 pooled gives 3.
            if (generation.MinBuildings > _selectedBuildings.Count)
            {
                toGenerateQuantity = Mathf.Min(_selectedBuildings.Count, generation.MinBuildings - archetypeCount);
            }
            else
            {
                toGenerateQuantity = generation.MinBuildings - archetypeCount;
            }
            
            List<Building> selectedCandidates = SelectCandidatesToGenerate(generation, toGenerateQuantity, hqPosition);

            if (selectedCandidates.Count > 0)
            {
                GenerateSelected(generation, selectedCandidates);
            }
            
            LogPrinter.PrintLogEditorOrDevBuild("Type(ArchetypePrefix):" + generation.ArchetypePrefix + " | ToGenerate: " + toGenerateQuantity, LogPrefix);
        }

        if (!generation.ShouldRemove)
        {
            return;
        }

        // Removal runs only when the count exceeds the maximum: MaxBuildings 3 with a count of 5
        // removes 2.
        if (generation.MaxBuildings >= archetypeCount)
        {
            return;
        }

        RemoveRedundant(generation, archetypeCount - generation.MaxBuildings, hqPosition);
        
        LogPrinter.PrintLogEditorOrDevBuild("Type(ArchetypePrefix):" + generation.ArchetypePrefix + " | ToRemove: " + (archetypeCount - generation.MaxBuildings), LogPrefix);
    }
    
    /// <summary>
    /// Fills the requested quantity from the pool, first with the criterion's picks and then with
    /// random ones. The result is shorter than requested when the pool runs out.
    /// </summary>
    private List<Building> SelectCandidatesToGenerate(PoiTypeGeneration generation, int toGenerateQuantity,
        Vector3 hqPosition)
    {
        List<Building> selectedCandidates = new List<Building>(toGenerateQuantity);

        if (generation.HasCriterion)
        {
            List<Building> criterions =
                generation.GeneratorCriterion.SelectCandidatesToGenerate(_selectedBuildings, toGenerateQuantity, hqPosition);

            selectedCandidates.AddRange(criterions);
            criterions.Clear();
            criterions = null;

            for (int i = 0; i < selectedCandidates.Count; i++)
            {
                RemoveSelectedBuilding(selectedCandidates[i]);
            }
        }
        
        if (selectedCandidates.Count < toGenerateQuantity)
        {
            int suggestedMissingQuantity = toGenerateQuantity - selectedCandidates.Count;

            // SelectCandidatesRandomly appends its picks back to the pool, so they stay pooled
            // until GenerateSelected takes them out.
            List<Building> candidates = SelectCandidatesRandomly(_selectedBuildings, suggestedMissingQuantity);

            selectedCandidates.AddRange(candidates);
            candidates.Clear();
            candidates = null;
        }

        return selectedCandidates;
    }

    private void GenerateSelected(PoiTypeGeneration generation, List<Building> selectedCandidates)
    {
        for (int i = 0; i < selectedCandidates.Count; i++)
        {
            Building buildingCandidateToGenerate = selectedCandidates[i];

            AddTag(buildingCandidateToGenerate, generation.Tag.Key, generation.Tag.Value);

            // Taking the tagged building out of the pool keeps a later generation from tagging it
            // again.
            RemoveSelectedBuilding(buildingCandidateToGenerate);
        }
    }

    /// <summary>
    /// Selects the surplus and strips each selected building's POIs of this archetype, walking the
    /// list from the end. Afterwards the prefix's container is emptied and its key is removed from
    /// the dictionary.
    /// </summary>
    private void RemoveRedundant(PoiTypeGeneration generation, int toRemoveQuantity, Vector3 hqPosition)
    {
        List<Building> toRemoveCandidates = SelectCandidatesToRemove(
            _archetypesBuildingsOccurrences[generation.ArchetypePrefix],
            toRemoveQuantity,
            generation,
            hqPosition);

        for (int i = toRemoveCandidates.Count - 1; i >= 0; i--)
        {
            Building candidate = toRemoveCandidates[i];

            if (candidate)
            {
                RemoveByArchetype(candidate, generation.ArchetypePrefix);

                RemoveSelectedBuilding(candidate);
            }
        }
        
        _archetypesBuildingsOccurrences[generation.ArchetypePrefix].Clear();
        _archetypesBuildingsOccurrences.Remove(generation.ArchetypePrefix);
    }

    /// <summary>
    /// Fills the quantity in three stages and stops as soon as it is reached. The stages are:
    /// buildings with a POI lacking the name tag, then the criterion's picks from the container's
    /// enumerable, then random picks from its occurrence list.
    /// </summary>
    private List<Building> SelectCandidatesToRemove(ArchetypeOccurenceContainer occurenceContainer, int toDeleteQuantity,
        PoiTypeGeneration generation, Vector3 hqPosition)
    {
        List<Building> selectedCandidates = new List<Building>(toDeleteQuantity);
        
        IEnumerable<Building> candidates = occurenceContainer.GetOccurencesEnumerable();

        selectedCandidates.AddRange(SelectCandidatesToRemoveByMissingTag(occurenceContainer, toDeleteQuantity, noNameTag));

        if (selectedCandidates.Count == toDeleteQuantity)
        {
            return selectedCandidates;
        }
        
        if (generation.HasCriterion)
        {
            selectedCandidates.AddRange(generation.GeneratorCriterion.SelectCandidatesToRemove(candidates, toDeleteQuantity - selectedCandidates.Count, hqPosition));

            if (selectedCandidates.Count == toDeleteQuantity)
            {
                return selectedCandidates;
            }
        }

        // With 4 to delete, 1 found by the missing tag and 2 by the criterion, 1 random pick
        // remains.
        int randomToSelect = toDeleteQuantity - selectedCandidates.Count;

        if (randomToSelect > 0)
        {
            selectedCandidates.AddRange(SelectCandidatesRandomly(occurenceContainer.GetOccurences(), randomToSelect));
        }

        return selectedCandidates;
    }

    /// <summary>
    /// Walks the occurrence list from the end and picks each building with a POI that lacks the
    /// tag, removing it from the list GetOccurences returned. Buildings without POIs are skipped,
    /// and the walk stops at the requested quantity.
    /// </summary>
    private List<Building> SelectCandidatesToRemoveByMissingTag(ArchetypeOccurenceContainer occurenceContainer, int toSelectQuantity, string tag)
    {
        List<Building> selectedCandidates = new List<Building>(toSelectQuantity);
        List<Building> occurences = occurenceContainer.GetOccurences();

        for (int i = occurences.Count() - 1; i >= 0; i--)
        {
            if (selectedCandidates.Count == toSelectQuantity)
            {
                break;
            }

            Building building = occurences[i];
            
            if(building.PointsOfInterest.Count == 0)
            {
                continue;
            }
            
            if(selectedCandidates.Contains(building))
            {
                continue;
            }

            // One POI without the tag is enough; the break keeps the building from being added
            // once per such POI.
            foreach (PoiData poiData in building.PointsOfInterest)
            {                
                if(!poiData.Tags.ContainsKey(tag))
                {
                    selectedCandidates.Add(building);
                    occurences.Remove(building);
                    break;
                }                                
            }
        }

        return selectedCandidates;
    }

    /// <summary>
    /// Selects random buildings from buildings list
    /// </summary>
    /// <param name="buildings">list to select from</param>
    /// <param name="missingQuantity">quantity buildings that method can return</param>
    private List<T> SelectCandidatesRandomly<T>(List<T> buildings, int missingQuantity)
    {
        // The request is capped at the list size, so asking for 7 from 5 items returns 5.
        if (missingQuantity > buildings.Count)
        {
            missingQuantity = buildings.Count;
        }
        
        List<T> selectedCandidates = new List<T>(missingQuantity);

        for (int i = 0; i < missingQuantity; i++)
        {
            selectedCandidates.Add(buildings.PopRandom());
        }

        // The picks are appended back to the source list, so the caller's list still holds them
        // after the call.
        buildings.AddRange(selectedCandidates);

        return selectedCandidates;
    }

    /// <summary>
    /// A building joins the pool only if it is not pooled yet, is interactable and is currently
    /// Abandoned. When OnlyDefaultPoiCandidate is set, it must also have no POIs.
    /// </summary>
    private bool CheckBuildingCacheConditions(Building building)
    {
        if (_selectedBuildingsSet.Contains(building))
        {
            return false;
        }

        if (_config.OnlyDefaultPoiCandidate && building.PointsOfInterest.Count > 0)
        {
            return false;
        }

        if (!building.IsInteractable)
        {
            return false;
        }

        if (building.StateMachine.CurrentState.StateType != StructureStateType.Abandoned)
        {
            return false;
        }

        return true;
    }

    private bool CanCheckArchetypesOccurence(Building building)
    {
        return building.IsInteractable && building.PointsOfInterest.Count > 0;
    }
    
    /// <summary>
    /// Each POI with a gameplay group is recorded under the first configured prefix that appears as
    /// a substring of the group name. When a name contains two prefixes, config order decides which
    /// one gets it.
    /// </summary>
    private void CheckGameplayArchetypesOccurences(Building building)
    {
        for (int j = 0; j < building.PointsOfInterest.Count; j++)
        {
            PoiData poiData = building.PointsOfInterest[j];

            if (_poiController.TryGetGameplayPoiGroup(poiData, out GameplayPoiGroup group))
            {
                for (int i = 0; i < _config.Generations.Count; i++)
                {
                    string prefix = _config.Generations[i].ArchetypePrefix;
                    if (group.Name.Contains(prefix))
                    {
                        _archetypesBuildingsOccurrences[prefix].Add(building, poiData);
                        break;
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Gives the building a POI with id 0 and the generation's single tag, but only when the
    /// controller maps that POI to a gameplay group. An OSM point carrying the same tag is added at
    /// the building center either way.
    /// </summary>
    private void AddTag(Building building, string tagKey, string tagValue)
    {
        Dictionary<string, string> tag = new Dictionary<string, string> { { tagKey, tagValue } };
        PoiData data = new PoiData(0, building.ID, building.AABB.position, tag);
        if(_poiController.TryGetGameplayPoiGroup(data, out GameplayPoiGroup group))
        {
            building.AddPoiData(data, group);
        }

        OsmPoint osmPoint = new OsmPoint
        {
            Point = _map.Mapper.ToGeoMeterCoordinate(building.CenterPosition), 
            Tags = tag
        };
        _map.Data.Add(osmPoint);
        // Appends the new point's ID to the building's semicolon-separated addedPoiData tag: for
        // point 37, an existing value of 12 becomes 12;37.
        if (_map.Data.TryGet(building.ID, out OsmBuilding osmBuilding))
        {
            if (osmBuilding.Tags.ContainsKey("addedPoiData"))
            {
                var line = osmBuilding.Tags["addedPoiData"];
                line += $";{osmPoint.ID}";
                osmBuilding.Tags["addedPoiData"] = line;
            }
            else
            {
                osmBuilding.Tags.Add("addedPoiData", osmPoint.ID.ToString());
            }
        }
    }

    /// <summary>
    /// Removes every recorded POI of this archetype from the building, then removes the icon of the
    /// archetype of the last POI that mapped to a gameplay group. If no POI mapped, the icon
    /// archetype is None.
    /// </summary>
    private void RemoveByArchetype(Building building, string archetypePrefix)
    {
        var poiDatas = _archetypesBuildingsOccurrences[archetypePrefix].GetOccurenceData(building);

        PoiArchetype poiArchetype = PoiArchetype.None;

        for (int i = 0; i < poiDatas.Count; i++)
        {
            PoiData poiData = poiDatas[i];

            if (_poiController.TryGetGameplayPoiGroup(poiData, out GameplayPoiGroup group))
            {
                // A POI whose id differs from the building's is a separate OSM point and is
                // deleted from the map data. A POI that shares the building's id has its tags
                // removed from the building's OSM record instead.
                if (poiData.Id != building.ID)
                {
                    if (!_map.Data.TryGet(poiData.Id, out OsmPoint osmPoint))
                    {
                        // When the point is missing from the map data, the rest of this iteration
                        // is skipped, so that POI stays on the building.
                        continue;
                    }

                    _map.Data.Remove(osmPoint);
                }
                else if (_map.Data.TryGet(building.ID, out OsmBuilding osmBuilding))
                {
                    foreach ((string tagKey, string tagValue) in poiData.Tags)
                    {
                        if(osmBuilding.Tags.ContainsKey(tagKey))
                        {
                            osmBuilding.Tags.Remove(tagKey);
                        }
                    }
                }

                building.RemovePoiData(poiData);

                poiArchetype = group.Archetype;
            }
        }

        building.RemovePoiIcon(poiArchetype);     
    }
}
