/*
 * Saves and restores worker and work state for a save game. InitSerializedObjectInfo packs
 * WorkersController and WorkController into a WorkControllerSerialized on SaveHandler.SaveData.
 * Load rebuilds workers first, then walks the saved works, matching each one by its runtime type
 * to a loader that finds the live object (structure, tower or gate, gatherables) through the
 * injected controllers and restores its timers, costs and resources; those objects must already be
 * on the map. Works whose object can't be found come back null and are skipped. Saved workers are
 * then attached to each restored work by matching character names, and the saved progress is
 * applied last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Data.Building;
using Gameplay.InGameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Serialization.SaveLoaders;
using Serialization;
using Serialization.Data.Citizens;
using UnityEngine;
using Gameplay.Vehicles;
using Zenject;
using Debris = MapEssentials.Temp.Debris;

public class WorkSerializer : SerializableType
{
    /// <summary>
    /// Filled by Zenject injection; the loaders below read these, so Load must run after injection.
    /// </summary>
    [Inject] private WorkersController _workersController;
    [Inject] private BuildingsController _buildingsController;
    [Inject] private PlaceableObjectsController _placeableObjectsController;
    [Inject] private WorkController _workController;
    [Inject] private AreaWorkController _areaWorkController;
    [Inject] private WreckedVehiclesController _wreckedVehiclesController;
    [Inject] private StreetLightsController _streetLightsController;
    [Inject] private TreesController _treesController;
    [Inject] private DebrisController _debrisController;

    public override void InitSerializedObjectInfo()
    {
        WorkControllerSerialized result = new WorkControllerSerialized();

        result.Serialize(_workersController, _workController);
        SaveHandler.SaveData.WorkControllerSerialized = result;
    }

    /// <summary>
    /// Workers must exist before works, because AssignWorkerToWork looks workers up in
    /// _workersController.Workers by name.
    /// </summary>
    public override void Load()
    {
        LoadWorkers();
        LoadWorks();
    }

    private void LoadWorkers()
    {
        foreach (CharacterSerializedInfo workerInfo in 
        SaveHandler.SaveData.WorkControllerSerialized.WorkersInfo)
        {
            // Every saved worker is recreated from its CharacterInfo, then given its held resource
            // and its saved position.
            var worker = _workersController.CreateWorker(workerInfo.CharacterInfo, false);
            worker.LoadResourceInHandModule(workerInfo);
            worker.Movement.Teleport(workerInfo.Position, true);
        }
    }

    private void LoadWorks()
    {
        foreach (WorkSerializedInfo workSerializedInfo in 
        SaveHandler.SaveData.WorkControllerSerialized.WorkListSerialized)
        {
            // Null means the work type is unknown or its object isn't on the map; such works get
            // no workers and no progress.
            WorkBase workBase = GetWorkBase(workSerializedInfo);

            if (workBase == null)
            {
                continue;
            }

            foreach (CharacterSerializedInfo workerSerializedInfo in
                SaveHandler.SaveData.WorkControllerSerialized.WorkersInfo)
            {
                // Workers are matched to the work only by CharacterInfo.Name: if AssignedWorkers
                // holds 'a' and the saved workers are 'a' and 'b', only 'a' is assigned.
                bool isNeedsToBeAssigned = workSerializedInfo.AssignedWorkers
                .Exists(x => x.CharacterInfo.Name == workerSerializedInfo.CharacterInfo.Name);

                if (isNeedsToBeAssigned)
                {
                    AssignWorkerToWork(workerSerializedInfo, workBase);
                }
            }

            // Applied to every restored work after its workers, whichever loader produced it.
            workBase.SetProgress(workSerializedInfo.Progress);
        }
    }

    private void AssignWorkerToWork(CharacterSerializedInfo workerInfo, WorkBase workBase)
    {
        // Takes the first live worker with that name, so two workers sharing a name both resolve
        // to the first; if there is no match, the work just gets one worker fewer.
        Gameplay.Units.Characters.Character worker = _workersController.Workers
            .FirstOrDefault(x => x.Name == workerInfo.CharacterInfo.Name);

        if (!worker)
        {
            return;
        }

        workBase.AddWorker(worker);
    }

    private WorkBase GetWorkBase(WorkSerializedInfo workSerializedInfo)
    {
        WorkBase workBase = null;

        // The first matching case wins; any other WorkSerializedInfo subtype leaves workBase null.
        switch (workSerializedInfo)
        {
            case BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo:
                workBase = CheckBuildingWork(buildStructureWorkSerializedInfo);
                break;
            case DefenseWorkSerializedInfo defenseWorkSerializedInfo:
                workBase = LoadDefenseWork(defenseWorkSerializedInfo);
                break;
            case AreaWorkSerializedInfo areaWorkSerializedInfo:
                workBase = LoadAreaWork(areaWorkSerializedInfo);
                break;
            case ResearchWorkSerializedInfo researchWorkSerializedInfo:
                workBase = LoadResearchWork(researchWorkSerializedInfo);
                break;
            case ProductionSerializedInfo productionSerializedInfo:
                workBase = LoadProductionWork(productionSerializedInfo);
                break;
            case RepairStructureWorkSerializedInfo repairStructureWorkSerializedInfo:
                workBase = LoadRepairWork(repairStructureWorkSerializedInfo);
                break;
            case DeconstructWorkSerializedInfo deconstructWorkSerializedInfo:
                workBase = LoadDeconstructWork(deconstructWorkSerializedInfo);
                break;
        }

        return workBase;
    }

    /// <summary>
    /// Puts the structure into the Deconstructing state before touching its DeconstructWork, then
    /// restores the elapsed time and replaces both the profit list and the starting-profit list
    /// with the saved ones.
    /// </summary>
    private WorkBase LoadDeconstructWork(DeconstructWorkSerializedInfo deconstructWorkSerializedInfo)
    {
        Gameplay.Rebuilding.Structure structure =
        GetStructureOnMapBySerializedStructure(deconstructWorkSerializedInfo.StructureInfo);

        if (!structure)
        {
            return null;
        }

        structure.StateMachine.ChangeTo(StructureStateType.Deconstructing);

        Gameplay.Units.Player.Workers.WorkSystem.Works.DeconstructWork work = structure.DeconstructWork;

        work.SetTimeDeconstructing(deconstructWorkSerializedInfo.TimeDeconstructing);
        LoadProfit(deconstructWorkSerializedInfo.Profit, work);

        // Cleared first so the work ends up with exactly the saved starting profit, whatever it
        // held before.
        work.ClearStartingProfit();

        foreach (ResourceQuantity resourceQuantity in deconstructWorkSerializedInfo.StartingProfit)
        {
            work.AddStartingProfit(resourceQuantity.resourceType, resourceQuantity.value);
        }

        return work;
    }

    /// <summary>
    /// Replaces the work's profit with the saved list; an empty list leaves no profit.
    /// </summary>
    private static void LoadProfit(List<ResourceQuantity> profit, Gameplay.Units.Workers.Work work)
    {
        work.ClearProfit();

        foreach (ResourceQuantity resourceData in profit)
        {
            work.AddProfit(resourceData.resourceType, resourceData.value);
        }
    }

    private Gameplay.Rebuilding.Structure GetStructureOnMapBySerializedStructure(SerializedStructureInfo serializedStructure)
    {
        // Looked up by the saved Id and Type together; callers treat a missing structure as a work
        // that can't be restored.
        return _placeableObjectsController.GetStructureByIdAndType(serializedStructure.Id, serializedStructure.Type);
    }

    private WorkBase LoadProductionWork(ProductionSerializedInfo productionSerializedInfo)
    {
        Gameplay.Rebuilding.Structure structure = GetStructureOnMapBySerializedStructure(productionSerializedInfo.SerializedStructureInfo);

        if (!structure)
        {
            return null;
        }

        // A direct cast, so it throws InvalidCastException if the structure's ProductionWork is
        // some other work type.
        var productionWork = (Gameplay.Production.ProductionWork)structure.ProductionWork;
        // Only the current production time is restored here; workers and progress come from
        // LoadWorks.
        productionWork.SetCurrentProductionTime(productionSerializedInfo.CurrentProductionTime);

        return productionWork;
    }

    private WorkBase LoadResearchWork(ResearchWorkSerializedInfo researchWorkSerializedInfo)
    {
        Gameplay.Rebuilding.Structure structure = GetStructureOnMapBySerializedStructure(researchWorkSerializedInfo.SerializedStructureInfo);

        if (!structure)
        {
            return null;
        }

        // Same direct cast as in the production case; both the scientific-materials progress and
        // the progress value are restored.
        var researchWork = (Gameplay.Research.ResearchWork)structure.ResearchWork;
        researchWork.SetScientificMaterialsProgress(researchWorkSerializedInfo.ScientificMaterialsProgress);
        researchWork.SetProgress(researchWorkSerializedInfo.Progress);

        return researchWork;
    }

    /// <summary>
    /// Rebuilds an area work from its saved gatherable list. Each entry is resolved through the
    /// controller for its saved CLR type, selected, given its saved gathering timers and added
    /// once. CreateAreaWork then builds a new area work of the type keyed by ResourceIdToGather.
    /// </summary>
    private WorkBase LoadAreaWork(AreaWorkSerializedInfo areaWorkSerializedInfo)
    {
        AreaWorkType areaWorkType = _areaWorkController.AreaWorkTypesContainer.GetType(areaWorkSerializedInfo.ResourceIdToGather);
        var areaWorkObjects = new List<IAreaWorkable>(areaWorkSerializedInfo.GatherableList.Count);

        foreach (GatherableObjectSerializedInfo objectInfo in areaWorkSerializedInfo.GatherableList)
        {
            // Wrecked vehicles, streetlights and trees are found by Id, while debris is found by
            // its serialized map object; any other type stays null and is skipped.
            Type saveType = objectInfo.GatherableType;
            GatherableObject gatherableObject = null;

            if (saveType == typeof(WreckedVehicle))
            {
                gatherableObject = _wreckedVehiclesController.GetById(objectInfo.Id);
            }
            else if (saveType == typeof(Streetlight))
            {
                gatherableObject = _streetLightsController.GetById(objectInfo.Id);
            }
            else if (saveType == typeof(Gameplay.ObjectOnMap.Tree))
            {
                gatherableObject = _treesController.GetById(objectInfo.Id);
            }
            else if (saveType == typeof(Debris))
            {
                gatherableObject = _debrisController.GetByMapObjPos(objectInfo.SerializedMapObject);
            }

            // The Contains check keeps an object that is listed twice in the save from being
            // selected and added twice.
            if (gatherableObject && !areaWorkObjects.Contains(gatherableObject))
            {
                gatherableObject.Select();
                
                // Timers are only restored when the object's work is a GatherResourcesWork;
                // otherwise the object is still added with its current state.
                if (gatherableObject.GetWork() is GatherResourcesWork work)
                {
                    work.SetTimeGathering(objectInfo.TimeGathering);
                    work.SetTimeToGather(objectInfo.TimeToGather);
                }
                
                areaWorkObjects.Add(gatherableObject);
            }
        }

        // Called even if every saved object failed to resolve, in which case it receives an empty
        // list.
        return _areaWorkController.CreateAreaWork(areaWorkType, areaWorkObjects);
    }

    /// <summary>
    /// Finds the tower or gate that the saved defense work belonged to and returns that object's
    /// existing DefenseWork. No timers are restored here; only worker assignment and progress
    /// follow in LoadWorks.
    /// </summary>
    private WorkBase LoadDefenseWork(DefenseWorkSerializedInfo defenseWorkSerializedInfo)
    { 
        var savedDefenseStructure = defenseWorkSerializedInfo.DefensibleStructure;

        // A missing saved structure is logged as an error and the work is skipped.
        if (savedDefenseStructure == null)
        {
            Debug.LogError($"Can't load defense work of {defenseWorkSerializedInfo.PlaceableObjectType}");
            return null;
        }
        
        string id = savedDefenseStructure.Id;

        IDefensible defensibleObject = null;

        // Only towers and gates are handled here; any other PlaceableObjectType leaves
        // defensibleObject null.
        switch(defenseWorkSerializedInfo.PlaceableObjectType)
        {
            case PlaceableObjectType.Tower:
                defensibleObject = _placeableObjectsController.TowersController.GetById(id);
                break;
            case PlaceableObjectType.Gate:
                defensibleObject = _placeableObjectsController.GatesController.GetById(id);
                break;
        }

        if (defensibleObject == null)
        {
            return null;
        }

        return defensibleObject.DefenseWork;
    }

    /// <summary>
    /// Resolves the draft named in the saved structure info and routes by its PlaceableObjectType;
    /// an empty draft id returns null without looking anything up.
    /// </summary>
    private WorkBase CheckBuildingWork(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
    {
        WorkBase workBase = null;

        if (!string.IsNullOrEmpty(buildStructureWorkSerializedInfo.StructureInfo.PlaceableDraftId))
        {
            PlaceableObjectDraft draft = BuildingsDatas.Instance
            .GetPlaceableObjectDraftById(buildStructureWorkSerializedInfo.StructureInfo.PlaceableDraftId);
            // Runs before any loader below reads TotalCost or UsedResources.
            buildStructureWorkSerializedInfo.DeserializeDictionaries();

            switch (draft.PlaceableObjectType)
            {
                case PlaceableObjectType.Building:
                    //Means that building has been constructed, can't be happen so fast so continuing
                    break;
                case PlaceableObjectType.AdoptBuilding:
                    workBase = LoadAdaptingWork(buildStructureWorkSerializedInfo);
                    break;
                case PlaceableObjectType.Tower:
                    workBase = LoadStructureInConstruction(
                        buildStructureWorkSerializedInfo,
                        SaveHandler.SaveData.TowersControllerSerialized.Towers,
                        _placeableObjectsController.TowersController.Towers);
                    break;
                case PlaceableObjectType.Wall:
                    workBase = LoadStructureInConstruction(
                        buildStructureWorkSerializedInfo,
                        SaveHandler.SaveData.WallsControllerSerialized.Walls,
                        _placeableObjectsController.WallsController.Walls);
                    break;
                case PlaceableObjectType.Gate:
                    workBase = LoadStructureInConstruction(
                        buildStructureWorkSerializedInfo,
                        SaveHandler.SaveData.GatesControllerSerialized.Gates,
                        _placeableObjectsController.GatesController.Gates);
                    break;
                case PlaceableObjectType.Farm:
                    workBase = LoadStructureInConstruction(
                        buildStructureWorkSerializedInfo,
                        SaveHandler.SaveData.FarmlandsControllerSerialized.Farmlands,
                        _placeableObjectsController.FarmlandsController.Farmlands);
                    break;
                // Any type without a case here throws ArgumentOutOfRangeException, which
                // propagates out of Load.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        return workBase;
    }

    /// <summary>
    /// Returns the build work of the live structure whose Id matches both a saved record in the
    /// Constructing state and the work's saved structure Id. For example, a work for id 'x' loads
    /// only if the saved list has 'x' as Constructing and the live list contains 'x'; otherwise the
    /// result is null.
    /// </summary>
    private WorkBase LoadStructureInConstruction(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo, 
    IEnumerable<SerializedPlaceableStructure> savedPlaceableListType, IReadOnlyList<PlaceableStructure> structures)
    {
        foreach (var savedPlaceableStructure in savedPlaceableListType)
        {
            if (savedPlaceableStructure.StructureStateType != StructureStateType.Constructing)
            {
                continue;
            }

            foreach (PlaceableStructure placeableStructure in structures)
            {
                if (savedPlaceableStructure.Id == placeableStructure.Id
                    && buildStructureWorkSerializedInfo.StructureInfo.Id == placeableStructure.Id)
                {
                    return LoadStructureWork(placeableStructure, buildStructureWorkSerializedInfo);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the saved building with interaction that is still Constructing and has the work's Id,
    /// then loads the build work of the live building found by that OSM id; returns null when none
    /// matches.
    /// </summary>
    private WorkBase LoadAdaptingWork(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
    {
        //adapting buildings
        foreach (var savedBuilding in SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsWithInteraction)
        {
            if (savedBuilding.StructureStateType != StructureStateType.Constructing)
            {
                continue;
            }

            string osmId = savedBuilding.Id;
            Gameplay.Buildings.Building building = _buildingsController.GetBuildingByOsmId(osmId);

            if (osmId == buildStructureWorkSerializedInfo.StructureInfo.Id)
            {
                return LoadStructureWork(building, buildStructureWorkSerializedInfo);
            }
        }

        return null;
    }

    /// <summary>
    /// Copies the saved construction timers and costs onto the structure's BuildWork; Cost is set
    /// to what is still owed, which is TotalCost minus UsedResources for each resource.
    /// </summary>
    private WorkBase LoadStructureWork(Gameplay.Rebuilding.Structure structureOnMap, BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
    {
        BuildStructureWork work = structureOnMap.BuildWork;
        work.TimeToConstruct = buildStructureWorkSerializedInfo.TimeToConstruct;
        work.TimeConstructing = buildStructureWorkSerializedInfo.TimeConstructing;
        work.Cost = GetCurrentCost(buildStructureWorkSerializedInfo.TotalCost, buildStructureWorkSerializedInfo.UsedResources);
        work.TotalCost = buildStructureWorkSerializedInfo.TotalCost;
        work.UsedResources = buildStructureWorkSerializedInfo.UsedResources;
        // Restart(false) runs after the cost fields and before the resource timers, so the saved
        // resource timers are the last values written.
        work.Restart(false);
        work.ConsumeResourceTime = buildStructureWorkSerializedInfo.ConsumeResourceTime;
        work.CurrentResourceTime = buildStructureWorkSerializedInfo.CurrentResourceTime;

        return work;
    }

    /// <summary>
    /// Restores a repair in progress. It resolves the structure and its draft, walks the state
    /// machine into Repairing, and reloads the partial building data and hit points. It then copies
    /// the saved repair timers, costs, progress and health difference onto RepairWork and loads the
    /// stored resources.
    /// </summary>
    private WorkBase LoadRepairWork(RepairStructureWorkSerializedInfo repairStructureWorkSerializedInfo)
    {
        SerializedStructureWithInteraction savedStructureWithInteraction = repairStructureWorkSerializedInfo.StructureInfo;
        Gameplay.Rebuilding.Structure structure = GetStructureOnMapBySerializedStructure(savedStructureWithInteraction);

        if (!structure)
        {
            return null;
        }

        PlaceableObjectDraft draft =
        BuildingsDatas.Instance.GetPlaceableObjectDraftById(savedStructureWithInteraction.PlaceableDraftId);

        structure.Draft = draft;

        //Changed immediately through two EachStateActions To load building with resources fields
        structure.StateMachine.ChangeTo(StructureStateType.Constructing);
        structure.StateMachine.ChangeTo(StructureStateType.Completed);
        structure.StateMachine.ChangeTo(StructureStateType.Repairing);

        // The as-cast passes null when the structure is not a Building.
        BuildingsLoader.LoadPartialBuildingHandler(savedStructureWithInteraction, structure as Gameplay.Buildings.Building);

        BuildingsLoader.UpdateStructureHp(savedStructureWithInteraction, structure);

        var work = structure.RepairWork;

        // Runs before TotalCost and UsedResources are read below.
        repairStructureWorkSerializedInfo.DeserializeDictionaries();

        work.SetTimeToConstruct(repairStructureWorkSerializedInfo.TimeToConstruct);
        work.SetTimeConstructing(repairStructureWorkSerializedInfo.TimeConstructing);
        work.Cost = GetCurrentCost(repairStructureWorkSerializedInfo.TotalCost, repairStructureWorkSerializedInfo.UsedResources);
        work.TotalCost = repairStructureWorkSerializedInfo.TotalCost;
        work.UsedResources = repairStructureWorkSerializedInfo.UsedResources;
        // As in LoadStructureWork, Restart(false) comes after the costs and before the resource
        // timers, previous progress and start health difference are set.
        work.Restart(false);
        work.SetConsumeResourceTime(repairStructureWorkSerializedInfo.ConsumeResourceTime);
        work.SetCurrentResourceTime(repairStructureWorkSerializedInfo.CurrentResourceTime);
        work.SetPreviousProgress(repairStructureWorkSerializedInfo.PreviousProgress);
        work.SetStartHealthDiff(repairStructureWorkSerializedInfo.StartHealthDiff);
        structure.ResourcesContainer.LoadResources(savedStructureWithInteraction.Resources);

        return work;
    }

    /// <summary>
    /// Returns what is still owed for each resource: for each entry in costInTotal, its value minus
    /// the used amount, or minus 0 if the resource is absent. Example: a total of {A:10, B:5} with
    /// used {A:4} gives {A:6, B:5}. Resources that appear only in usedResources are ignored, and
    /// nothing clamps the result, so using more than the total yields a negative entry.
    /// </summary>
    private Dictionary<Gameplay.GameResources.ResourceID, int> GetCurrentCost(Dictionary<Gameplay.GameResources.ResourceID, int> costInTotal,
    Dictionary<Gameplay.GameResources.ResourceID, int> usedResources)
    {
        Dictionary<Gameplay.GameResources.ResourceID, int> result = new();

        foreach (KeyValuePair<Gameplay.GameResources.ResourceID, int> cost in costInTotal)
        {
            Gameplay.GameResources.ResourceID type = cost.Key;
            int usedResourceValue = 0;

            if (usedResources.ContainsKey(type))
            {
                usedResourceValue = usedResources[type];
            }

            result.Add(type, cost.Value - usedResourceValue);
        }

        return result;
    }
}
