/*
 * Config asset that holds an initial state for each piece of unlockable content, keyed by string
 * ids. GetAllContentIds gathers ids from three objective types, building and production data,
 * broadcast ids, group spawn data ids and one fixed id. InitContentStateList uses that set in one
 * of two ways. When the list is null, it builds the list from scratch. Otherwise it appends a
 * fresh state for each missing id and leaves existing entries as they are.
 */
using System.Collections.Generic;
using EventsSystem.Objectives;
using Gameplay.Units.Spawning;
using JutsuGamesConfig.Runtime;
using TransmissionSystem;
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Configs/ContentConfig", fileName = "ContentConfig")]
public class ContentConfig : Config, IInitializable
{
    [SerializeField] private List<ContentState> initialContentStates;
    [SerializeField] private GroupSpawningConfig _groupSpawningConfig;

    /// <summary>
    /// Objective types are stored by their enum names, so renaming an enum member changes the
    /// content id.
    /// </summary>
    public static readonly IEnumerable<string> MechanicsToUnlock =
        new List<string>()
        {
            ObjectiveType.CreateSquad.ToString(),
            ObjectiveType.DeconstructBuilding.ToString(),
            ObjectiveType.TakeOverVehicle.ToString()
        };

    public IReadOnlyList<ContentState> InitialContentStates => initialContentStates;

    /// <summary>
    /// Each building adds its own id, then the ids of its productions. Buildings without production
    /// data add only their own id, and productions with a null or empty id are skipped.
    /// </summary>
    private static IEnumerable<string> GetBuildingIds
    {
        get
        {
            var result = new List<string>();
            var buildingsData = Data.Building.BuildingsDatas.Instance.GetAllBuildings();

            foreach (var buildingData in buildingsData)
            {
                result.Add(buildingData.Id);

                if (buildingData.ProductionsData == null)
                {
                    continue;
                }

                foreach (var production in buildingData.ProductionsData.productions)
                {
                    if (!string.IsNullOrEmpty(production.Id))
                    {
                        result.Add(production.Id);
                    }
                }
            }

            return result;
        }
    }
    /// <summary>
    /// Ids are concatenated in a fixed order, and no step removes repeats. For example, a
    /// production that shares an id with a building appears twice. Spawn ids come from the globally
    /// registered GroupSpawningConfig, not the serialized field.
    /// </summary>
    public static IEnumerable<string> GetAllContentIds()
    {
        var result = new List<string>();
        result.AddRange(MechanicsToUnlock);
        result.AddRange(GetBuildingIds);
        result.AddRange(TransmissionManager.GetBroadcastIds());
        result.AddRange(Configs.GetConfig<GroupSpawningConfig>().GetSpawnDataId());
        result.Add("children_born");
        return result;
    }

    /// <summary>
    /// Indexes the serialized list directly, so an index outside the list throws instead of
    /// returning a default.
    /// </summary>
    public ContentState GetInitialContentStateByIndex(int index)
    {
        return initialContentStates[index];
    }

    public void Initialize()
    {
    }

    private void InitContentStateList(){
        var shouldUpdateProfile = false;

        if(initialContentStates == null){
            shouldUpdateProfile = true;
            initialContentStates = new List<ContentState>();

            foreach (var contentId in GetAllContentIds())
            {
                initialContentStates.Add(new ContentState(contentId));
            }
        }
        else{
            foreach (var contentId in GetAllContentIds())
            {
                // Each id is matched by a linear scan. States already in the list keep their
                // stored values, and only ids without a match get a new ContentState.
                var contentExist = initialContentStates.Exists(x => x.Id == contentId);
                
                if(!contentExist){
                    initialContentStates.Add(new ContentState(contentId));
                    shouldUpdateProfile = true;
                }
            }
        }

        
    }
}
