/*
 * Saves and restores workers and the works they are assigned to. On save, it builds one
 * WorkControllerSerialized from the workers and work controllers and stores it in the save data.
 * On load, it first recreates every saved worker. For each saved work, it then picks a loader by
 * the work's saved type; the loader finds the live object (structure, tower, gate, vehicle or
 * gatherable object) and restores its timers, costs and progress. Workers are reattached to that
 * work by name. Loaders return null when their target can't be found, and such works are skipped,
 * so the structures, buildings and vehicles they look up must already exist in the controllers and
 * save sections when Load runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Data.Building;
using Data.Resorces;

using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Production;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.States;
using Gameplay.Research;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Gameplay.Vehicles;
using Gameplay.Weather;

using JetBrains.Annotations;

using Controllers;
using Serialization.Data;
using Serialization.Data.Citizens;
using Serialization.Data.Work;

using UnityEngine;

using Zenject;

namespace Serialization.SaveLoaders
{
    [UsedImplicitly]
    public class WorkSerializer : SerializableType
    {
        /// <summary>
        /// Every dependency arrives through Zenject field injection, so the fields are null until
        /// the container has injected this instance.
        /// </summary>
        [Inject]
        private WorkersController _workersController;

        [Inject]
        private BuildingsController _buildingsController;

        [Inject]
        private PlaceableObjectsController _placeableObjectsController;

        [Inject]
        private WorkController _workController;

        [Inject]
        private AreaWorkController _areaWorkController;

        [Inject]
        private GatherableObjectContainer _gatherableObjectContainer;

        /// <summary>
        /// LoadAreaWork uses this to create gather works for saved entries whose gatherable object
        /// is no longer on the map.
        /// </summary>
        [Inject]
        private GatherResourcesWork.Factory _gatherResourceWorkFactory;

        [Inject]
        private VehiclesController _vehiclesController;

        /// <summary>
        /// Workers and works are serialized into one object, because loading matches works to
        /// workers by name within that same WorkControllerSerialized.
        /// </summary>
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            WorkControllerSerialized workControllerSerialized = new WorkControllerSerialized();

            workControllerSerialized.Serialize(_workersController, _workController);

            saveSignal.SaveData.WorkControllerSerialized = workControllerSerialized;
        }

        /// <summary>
        /// Workers must be created first, because LoadWorks finds the workers to attach by name
        /// among the workers controller's live workers.
        /// </summary>
        public override void Load()
        {
            LoadWorkers();
            LoadWorks();
        }

        private void LoadWorkers()
        {
            foreach (CharacterSerializedInfo characterSerializedInfo in SaveHandler.SaveData.WorkControllerSerialized.WorkersInfo)
            {
                // The worker is created from its character info and then restores the rest of its
                // state from the same saved record.
                _workersController.CreateWorker(characterSerializedInfo.CharacterInfo).Deserialize(characterSerializedInfo);
            }
        }

        private void LoadWorks()
        {
            foreach (WorkSerializedInfo workSerializedInfo in SaveHandler.SaveData.WorkControllerSerialized
                .WorkListSerialized)
            {
                // A work whose target can't be resolved comes back null and is dropped together
                // with its worker assignments.
                WorkBase work = GetWorkBase(workSerializedInfo);

                if (work == null)
                {
                    continue;
                }

                foreach (CharacterSerializedInfo workerSerializedInfo in SaveHandler.SaveData.WorkControllerSerialized
                    .WorkersInfo)
                {
                    // Names are the key: a saved worker is attached when any worker recorded on
                    // this work has the same name, so two saved workers with one name both match.
                    if(workSerializedInfo.AssignedWorkers.Exists(x => x.CharacterInfo.Name == workerSerializedInfo.CharacterInfo.Name))
                        AssignWorkerToWork(workerSerializedInfo, work);
                }

                // Every resolved work gets the saved progress here, including those whose loader
                // already set it: research, forecast, and paused deconstruction or deadaptation.
                work.SetProgress(workSerializedInfo.Progress);
            }
        }

        /// <summary>
        /// Finds the live worker by the saved name, because the saved record holds no reference to
        /// the Character created in LoadWorkers; when no worker has that name, nothing is added.
        /// </summary>
        private void AssignWorkerToWork(CharacterSerializedInfo workerInfo, WorkBase workBase)
        {
            Character workerInWork = _workersController.Workers.FirstOrDefault(x => x.Name == workerInfo.CharacterInfo.Name);

            if (!workerInWork)
            {
                return;
            }

            workBase.AddWorker(workerInWork);
        }

        /// <summary>
        /// Dispatches on the runtime type of the saved info to the matching loader; an info type
        /// that matches no case leaves the result null, and LoadWorks skips it.
        /// </summary>
        private WorkBase GetWorkBase(WorkSerializedInfo workSerializedInfo)
        {
            WorkBase work = null;

            switch (workSerializedInfo)
            {
                case BuildStructureWorkSerializedInfo buildingWork:
                    work = CheckBuildingWork(buildingWork);
                    break;
                case DefenseWorkSerializedInfo defenseWork:
                    work = LoadDefenseWork(defenseWork);
                    break;
                case AreaWorkSerializedInfo areaWork:
                    work = LoadAreaWork(areaWork);
                    break;
                case ResearchWorkSerializedInfo researchWorkSerializedInfo:
                    work = LoadResearchWork(researchWorkSerializedInfo);
                    break;
                case ForecastWorkSerializedInfo forecastWorkSerializedInfo:
                    work = LoadForecastWork(forecastWorkSerializedInfo);
                    break;
                case ProductionSerializedInfo productionSerializedInfo:
                    work = LoadProductionWork(productionSerializedInfo);
                    break;
                case RepairStructureWorkSerializedInfo repairWork:
                    work = LoadRepairWork(repairWork);
                    break;
                case RepairVehicleWorkSerializedInfo repairVehicleWork:
                    work = LoadRepairVehicleWork(repairVehicleWork);
                    break;
                case DeconstructWorkSerializedInfo deconstructWork:
                    work = LoadDeconstructWork(deconstructWork);
                    break;
                case DeadaptWorkSerializedInfo deadaptWork:
                    work = LoadDeadaptationWork(deadaptWork);
                    break;
                case ExtraAdaptationWorkSerializedInfo extraAdaptationWork:
                    work = LoadExtraAdaptationWork(extraAdaptationWork);
                    break;
            }

            return work;
        }

        /// <summary>
        /// Searches the saved buildings in the ExtraAdapting state for the one whose id equals the
        /// work's structure id, then restores that building's own extra-adaptation work; returns
        /// null when none matches.
        /// </summary>
        private WorkBase LoadExtraAdaptationWork(ExtraAdaptationWorkSerializedInfo extraAdaptationWorkSerializedInfo)
        {
            extraAdaptationWorkSerializedInfo.DeserializeDictionaries();
            
            foreach (SerializedStructureWithInteraction serializedStructureWithInteraction in SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsWithInteraction)
            {
                if(serializedStructureWithInteraction.StructureStateType != StructureStateType.ExtraAdapting) continue;
                
                string id = serializedStructureWithInteraction.Id;

                Building building = _buildingsController.GetBuildingById(id);

                if (id == extraAdaptationWorkSerializedInfo.StructureInfo.Id)
                {
                    return LoadExtraAdaptationWork(building, extraAdaptationWorkSerializedInfo);
                }
            }

            return null;
        }

        private WorkBase LoadDeconstructWork(DeconstructWorkSerializedInfo deconstructWorkSerializedInfo)
        {
            Structure targetBuilding = GetStructureOnMapBySerializedStructure(deconstructWorkSerializedInfo.StructureInfo);

            if (!targetBuilding)
            {
                return null;
            }

            // The previous state is captured before ChangeTo and written back after it, so the
            // state machine's previous state stays the one held before this load switched it to
            // Deconstructing.
            StructureState previousState = targetBuilding.StateMachine.PreviousState;

            targetBuilding.StateMachine.ChangeTo(StructureStateType.Deconstructing);

            if (previousState != null) targetBuilding.StateMachine.SetPreviousStateByType(previousState.StateType);

            DeconstructWork deconstructWork = targetBuilding.DeconstructWork;

            // Restores the deconstruction timer, profit and starting profit, and only then calls
            // RecalculateWorkTime, after all three are back in place.
            deconstructWork.SetTimeDeconstructing(deconstructWorkSerializedInfo.TimeDeconstructing);
            
            LoadProfit(deconstructWorkSerializedInfo.Profit, deconstructWork);

            // Starting profit is cleared before the saved entries are added, so the work ends up
            // holding only what was saved.
            deconstructWork.ClearStartingProfit();
            
            foreach (ResourceQuantity resourceToEmployees in deconstructWorkSerializedInfo.StartingProfit)
            {
                deconstructWork.AddStartingProfit(resourceToEmployees.resourceType, resourceToEmployees.value);
            }
            
            deconstructWork.RecalculateWorkTime();

            deconstructWork.SetPauseState(deconstructWorkSerializedInfo.IsPaused);

            // A paused deconstruction has its saved progress applied, is deleted, is detached from
            // the structure, and has its outline deselected. The work object is still returned, so
            // LoadWorks still assigns its workers and sets its progress.
            if (deconstructWorkSerializedInfo.IsPaused)
            {
                deconstructWork.SetProgress(deconstructWorkSerializedInfo.Progress);
                deconstructWork.DeleteWork();
                targetBuilding.CurrentWork = null;
                targetBuilding.Outline.OnUnselect();
            }

            // Workers currently on the work are removed; LoadWorks then reattaches the ones
            // recorded in the save.
            deconstructWork.RemoveAllWorkers();

            return deconstructWork;
        }

        /// <summary>
        /// Follows the same steps as LoadDeconstructWork, but for a Building only, since the
        /// as-cast yields null for other structures and that returns null. It also does not keep
        /// the state machine's previous state.
        /// </summary>
        private WorkBase LoadDeadaptationWork(DeadaptWorkSerializedInfo deadaptWorkSerializedInfo)
        {
            Building targetBuilding = GetStructureOnMapBySerializedStructure(deadaptWorkSerializedInfo.StructureInfo) as Building;

            if (!targetBuilding)
            {
                return null;
            }

            targetBuilding.StateMachine.ChangeTo(StructureStateType.Deadaptation);

            DeadaptationWork deadaptationWork = targetBuilding.DeadaptationWork;
            
            deadaptationWork.SetTimeDeconstructing(deadaptWorkSerializedInfo.TimeDeconstructing);
            
            LoadProfit(deadaptWorkSerializedInfo.Profit, deadaptationWork);

            deadaptationWork.ClearStartingProfit();
            
            foreach (ResourceQuantity resourceToEmployees in deadaptWorkSerializedInfo.StartingProfit)
            {
                deadaptationWork.AddStartingProfit(resourceToEmployees.resourceType, resourceToEmployees.value);
            }
            
            deadaptationWork.RecalculateWorkTime();

            deadaptationWork.SetPauseState(deadaptWorkSerializedInfo.IsPaused);

            if (deadaptWorkSerializedInfo.IsPaused)
            {
                deadaptationWork.SetProgress(deadaptWorkSerializedInfo.Progress);
                deadaptationWork.DeleteWork();
                targetBuilding.CurrentWork = null;
                targetBuilding.Outline.OnUnselect();
            }

            deadaptationWork.RemoveAllWorkers();

            return deadaptationWork;
        }

        /// <summary>
        /// Replaces the work's profit with the saved list. Clearing first keeps the entries from
        /// adding to the profit the work already had; for example, a saved list of wood 5 and stone
        /// 2 leaves just those two entries.
        /// </summary>
        private static void LoadProfit(List<ResourceQuantity> profit, Work work)
        {
            work.ClearProfit();

            foreach (ResourceQuantity resourceQuantity in profit)
            {
                work.AddProfit(resourceQuantity.resourceType, resourceQuantity.value);
            }
        }

        private Structure GetStructureOnMapBySerializedStructure(SerializedStructureInfo serializedStructure)
        {
            // Looks the structure up by both id and type, so a matching id with a different saved
            // type does not resolve.
            return _placeableObjectsController.GetStructureByIdAndType(serializedStructure.Id, serializedStructure.Type);
        }

        private WorkBase LoadProductionWork(ProductionSerializedInfo productionSerializedInfo)
        {
            Structure structureOnMap = GetStructureOnMapBySerializedStructure(productionSerializedInfo.SerializedStructureInfo);

            if (!structureOnMap)
            {
                return null;
            }

            ProductionWork productionWork = structureOnMap.ProductionWork;
            productionWork.SetCurrentProductionTime(productionSerializedInfo.CurrentProductionTime);
            // Current and next production are restored through the same call: the flag is false
            // for the current id and true for the next one.
            productionWork.SetProductionData(productionSerializedInfo.CurrentProductionId, false);
            productionWork.SetProductionData(productionSerializedInfo.NextProductionId, true);

            return productionWork;
        }

        private WorkBase LoadResearchWork(ResearchWorkSerializedInfo researchWorkSerializedInfo)
        {
            Structure structureOnMap = GetStructureOnMapBySerializedStructure(researchWorkSerializedInfo.SerializedStructureInfo);

            if (!structureOnMap)
            {
                return null;
            }

            // Restores scientific-materials progress along with general progress; LoadWorks sets
            // the general progress again afterwards.
            ResearchWork researchWork = structureOnMap.ResearchWork;
            researchWork.SetScientificMaterialsProgress(researchWorkSerializedInfo.ScientificMaterialsProgress);
            researchWork.SetProgress(researchWorkSerializedInfo.Progress);

            return researchWork;
        }

        private WorkBase LoadForecastWork(ForecastWorkSerializedInfo forecastWorkSerializedInfo)
        {
            Structure structureOnMap = GetStructureOnMapBySerializedStructure(forecastWorkSerializedInfo.SerializedStructureInfo);

            if (!structureOnMap)
            {
                return null;
            }

            // Only progress is restored for a forecast work.
            ForecastWork forecastWork = structureOnMap.ForecastWork;
            forecastWork.SetProgress(forecastWorkSerializedInfo.Progress);

            return forecastWork;
        }

        /// <summary>
        /// Rebuilds each gather sub-work, then wraps the list in a newly created area work that
        /// takes the saved totals.
        /// </summary>
        private WorkBase LoadAreaWork(AreaWorkSerializedInfo areaWorkSerializedInfo)
        {
            // The area work type is found by the resource id the saved work was gathering.
            AreaWorkType workType = _areaWorkController.AreaWorkTypesContainer.GetType(areaWorkSerializedInfo.ResourceIdToGather);

            List<Work> works = new List<Work>(areaWorkSerializedInfo.Works.Count);
            foreach (GatherResourcesWork.SerializedData serializedData in areaWorkSerializedInfo.Works)
            {
                GatherResourcesWork areaWork;
                // If the gatherable object is still on the map, its own work is reused and the
                // object selected; if not, a new gather work is created from the saved data.
                if (_gatherableObjectContainer.TryGet(serializedData.ObjectId, out GatherableObject gatherableObject))
                {
                    // The cast requires the object's work to be a GatherResourcesWork, or it
                    // throws.
                    areaWork = (GatherResourcesWork) gatherableObject.GetWork();
                    gatherableObject.Select();
                }
                else
                {
                    areaWork = _gatherResourceWorkFactory.Create(serializedData.Data);
                }

                // Reused and newly created sub-works both take their state from the same saved
                // record.
                areaWork.Load(serializedData);

                works.Add(areaWork);
            }

            // The area work is created from the rebuilt list, and Load then restores the saved
            // state onto it.
            AreaWork areaWorkCreated = _areaWorkController.CreateAreaWork(workType, works, 0);
            areaWorkCreated.Load(areaWorkSerializedInfo);

            return areaWorkCreated;
        }

        /// <summary>
        /// Finds the tower or gate being defended, equips the saved weapon when both the weapon and
        /// the structure are found, and returns that structure's defense work.
        /// </summary>
        private WorkBase LoadDefenseWork(DefenseWorkSerializedInfo defenseWorkSerializedInfo)
        {
            SerializedStructureInfo serializedStructureInfo = defenseWorkSerializedInfo.DefensibleStructure;

            // A save with no defended structure is logged and the work is skipped.
            if (serializedStructureInfo == null)
            {
                Debug.LogError($"Can't load defense work of {defenseWorkSerializedInfo.PlaceableObjectType}");
                return null;
            }

            string id = serializedStructureInfo.Id;
            IDefensible iDefensible = null;

            // Only towers and gates are handled; any other object type leaves iDefensible null, so
            // null is returned.
            switch (defenseWorkSerializedInfo.PlaceableObjectType)
            {
                case PlaceableObjectType.Tower:
                    iDefensible = _placeableObjectsController.TowersController.GetById(id);
                    break;
                case PlaceableObjectType.Gate:
                    iDefensible = _placeableObjectsController.GatesController.GetById(id);
                    break;
            }

            Weapon weapon = ResourcesDataContainer.Instance.GetWeaponById(defenseWorkSerializedInfo.SelectedWeaponId);

            if (weapon && iDefensible != null)
                iDefensible.DefenceModule.SetupWeapon(weapon);

            // When no tower or gate was found, the result is null and LoadWorks skips this work.
            return iDefensible?.DefenseWork;
        }

        /// <summary>
        /// Chooses a construction loader by the draft's object type. An empty draft id and plain
        /// buildings both give null, and an unknown type throws ArgumentOutOfRangeException, which
        /// propagates out of Load.
        /// </summary>
        private WorkBase CheckBuildingWork(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
        {
            WorkBase work = null;

            if (!string.IsNullOrEmpty(buildStructureWorkSerializedInfo.StructureInfo.PlaceableDraftId))
            {
                PlaceableObjectDraft placeableObjectData = BuildingsDatas.Instance.GetPlaceableObjectDraftById(buildStructureWorkSerializedInfo.StructureInfo.PlaceableDraftId);
                
                // Called once before dispatch, so every construction loader below reads the info
                // only after this step.
                buildStructureWorkSerializedInfo.DeserializeDictionaries();

                switch (placeableObjectData.PlaceableObjectType)
                {
                    // Plain buildings under construction produce no work here, so LoadWorks also
                    // attaches no workers to them.
                    case PlaceableObjectType.Building:
                        break;
                    case PlaceableObjectType.AdoptBuilding:
                        work = LoadAdaptingWork(buildStructureWorkSerializedInfo);
                        break;
                    case PlaceableObjectType.Tower:
                        work = LoadStructureInConstruction(buildStructureWorkSerializedInfo, SaveHandler.SaveData.TowersControllerSerialized.Towers, _placeableObjectsController.TowersController.Towers);
                        break;
                    case PlaceableObjectType.Wall:
                        work = LoadStructureInConstruction(buildStructureWorkSerializedInfo, SaveHandler.SaveData.WallsControllerSerialized.Walls, _placeableObjectsController.WallsController.Walls);
                        break;
                    case PlaceableObjectType.Gate:
                        work = LoadStructureInConstruction(buildStructureWorkSerializedInfo, SaveHandler.SaveData.GatesControllerSerialized.Gates, _placeableObjectsController.GatesController.Gates);
                        break;
                    case PlaceableObjectType.Farm:
                        work = LoadStructureInConstruction(buildStructureWorkSerializedInfo, SaveHandler.SaveData.FarmlandsControllerSerialized.Farmlands, _placeableObjectsController.FarmlandsController.Farmlands);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return work;
        }

        /// <summary>
        /// Returns the build work of the live structure whose id matches both a saved structure in
        /// the Constructing state and the work's structure id. For example, a work for tower T2
        /// loads only if T2 was saved as Constructing and is in the live tower list; otherwise it
        /// returns null.
        /// </summary>
        private WorkBase LoadStructureInConstruction(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo, IEnumerable<SerializedPlaceableStructure> savedPlaceableListType, IReadOnlyList<PlaceableStructure> structures)
        {
            foreach (SerializedPlaceableStructure savedPlaceableStructure in savedPlaceableListType)
            {
                if (savedPlaceableStructure.StructureStateType == StructureStateType.Constructing)
                {
                    foreach (PlaceableStructure structure in structures)
                    {
                        if (savedPlaceableStructure.Id == structure.Id && buildStructureWorkSerializedInfo.StructureInfo.Id == structure.Id)
                        {
                            return LoadStructureWork(structure, buildStructureWorkSerializedInfo);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same match as LoadStructureInConstruction to saved buildings with
        /// interaction in the Constructing state, taking the building from the buildings
        /// controller.
        /// </summary>
        private WorkBase LoadAdaptingWork(BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
        {
            foreach (SerializedStructureWithInteraction serializedStructureWithInteraction in SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsWithInteraction)
            {
                if(serializedStructureWithInteraction.StructureStateType != StructureStateType.Constructing) continue;
                
                string id = serializedStructureWithInteraction.Id;

                Building building = _buildingsController.GetBuildingById(id);

                if (id == buildStructureWorkSerializedInfo.StructureInfo.Id)
                {
                    return LoadStructureWork(building, buildStructureWorkSerializedInfo);
                }
            }

            return null;
        }

        /// <summary>
        /// Restores construction timers and costs onto the structure's build work. Cost is set to
        /// what remains, total minus used, and the two resource timers are set only after Restart
        /// has run.
        /// </summary>
        private WorkBase LoadStructureWork(Structure structureOnMap, BuildStructureWorkSerializedInfo buildStructureWorkSerializedInfo)
        {
            BuildStructureWork work = structureOnMap.BuildWork;
            work.SetTimeToConstruct(buildStructureWorkSerializedInfo.TimeToConstruct);
            work.SetTimeConstructing(buildStructureWorkSerializedInfo.TimeConstructing);
            work.Cost = GetCurrentCost(buildStructureWorkSerializedInfo.TotalCost, buildStructureWorkSerializedInfo.UsedResources);
            work.TotalCost = buildStructureWorkSerializedInfo.TotalCost;
            work.UsedResources = buildStructureWorkSerializedInfo.UsedResources;
            work.Restart();

            work.SetConsumeResourceTime(buildStructureWorkSerializedInfo.ConsumeResourceTime);
            work.SetCurrentResourceTime(buildStructureWorkSerializedInfo.CurrentResourceTime);
            return work;
        }

        /// <summary>
        /// Puts the structure into the Repairing state and restores its draft, partial-building
        /// state, hp, repair timers and costs, and the resources already held in its container.
        /// </summary>
        private WorkBase LoadRepairWork(RepairStructureWorkSerializedInfo repairStructureWorkSerializedInfo)
        {
            SerializedStructureWithInteraction serializedPlaceableStructure = repairStructureWorkSerializedInfo.StructureInfo;

            Structure structureOnMap = GetStructureOnMapBySerializedStructure(serializedPlaceableStructure);

            if (!structureOnMap)
            {
                return null;
            }

            PlaceableObjectDraft placeableObjectData = BuildingsDatas.Instance.GetPlaceableObjectDraftById(serializedPlaceableStructure.PlaceableDraftId);
            // The draft is assigned from the saved draft id before the state change and before the
            // BuildingsLoader calls.
            structureOnMap.Draft = placeableObjectData;
            
            structureOnMap.StateMachine.ChangeTo(StructureStateType.Repairing);
            
            // Non-building structures reach this call as null through the as-cast.
            BuildingsLoader.LoadPartialBuildingHandler(serializedPlaceableStructure, structureOnMap as Building);

            BuildingsLoader.UpdateStructureHp(serializedPlaceableStructure, structureOnMap);

            RepairStructureWork repairStructureWork = structureOnMap.RepairWork;

            // Called before any of the cost or timer values below are read from this info.
            repairStructureWorkSerializedInfo.DeserializeDictionaries();
            
            repairStructureWork.SetTimeToConstruct(repairStructureWorkSerializedInfo.TimeToConstruct);
            repairStructureWork.SetTimeConstructing(repairStructureWorkSerializedInfo.TimeConstructing);
            // The remaining cost is derived from total and used, while the full total and the used
            // amounts are kept alongside it.
            repairStructureWork.Cost = GetCurrentCost(repairStructureWorkSerializedInfo.TotalCost, repairStructureWorkSerializedInfo.UsedResources);
            repairStructureWork.TotalCost = repairStructureWorkSerializedInfo.TotalCost;
            repairStructureWork.UsedResources = repairStructureWorkSerializedInfo.UsedResources;
            repairStructureWork.Restart();
            
            repairStructureWork.SetConsumeResourceTime(repairStructureWorkSerializedInfo.ConsumeResourceTime);
            repairStructureWork.SetCurrentResourceTime(repairStructureWorkSerializedInfo.CurrentResourceTime);

            repairStructureWork.SetPreviousProgress(repairStructureWorkSerializedInfo.PreviousProgress);
            repairStructureWork.SetStartHealthDiff(repairStructureWorkSerializedInfo.StartHealthDiff);

            structureOnMap.ResourcesContainer.LoadResources(serializedPlaceableStructure.Resources);

            return repairStructureWork;
        }

        /// <summary>
        /// Rebuilds a vehicle's repair work: it initializes the work, restores timers, the
        /// remaining cost and held resources, and then has the vehicle assign workers. It returns
        /// null when no vehicle has the saved id.
        /// </summary>
        private WorkBase LoadRepairVehicleWork(RepairVehicleWorkSerializedInfo repairVehicleWorkSerializedInfo)
        {
            Vehicle vehicle = _vehiclesController.GetVehicleById(repairVehicleWorkSerializedInfo.VehicleId);

            if (vehicle == null)
            {
                return null;
            }

            vehicle.InitRepairWork(false);

            VehicleRepairWork repairWork = vehicle.RepairWork;
            repairVehicleWorkSerializedInfo.DeserializeDictionaries();

            repairWork.SetTimeToRepair(repairVehicleWorkSerializedInfo.TimeToRepair);
            repairWork.SetTimeRepairing(repairVehicleWorkSerializedInfo.TimeRepairing);
            // The remaining cost is derived from StartingCost here, where the structure works use
            // TotalCost.
            repairWork.Cost = GetCurrentCost(repairVehicleWorkSerializedInfo.StartingCost, repairVehicleWorkSerializedInfo.UsedResources);
            
            // UpdateDispatcher runs right after Cost is set, before StartingCost and UsedResources
            // are assigned.
            repairWork.UpdateDispatcher();
            
            repairWork.StartingCost = repairVehicleWorkSerializedInfo.StartingCost;
            repairWork.UsedResources = repairVehicleWorkSerializedInfo.UsedResources;
            
            repairWork.SetConsumeResourceTime(repairVehicleWorkSerializedInfo.ConsumeResourceTime);
            repairWork.SetCurrentResourceTime(repairVehicleWorkSerializedInfo.CurrentResourceTime);

            repairWork.SetPreviousProgress(repairVehicleWorkSerializedInfo.PreviousProgress);
            repairWork.SetStartHealthDiff(repairVehicleWorkSerializedInfo.StartHealthDiff);

            repairWork.ResourcesContainer.LoadResources(repairVehicleWorkSerializedInfo.Resources);

            // The vehicle assigns workers itself here, in addition to the name-based assignment
            // LoadWorks performs afterwards.
            vehicle.AssignWorkers();
            return repairWork;
        }

        /// <summary>
        /// Applies the same restore steps as LoadStructureWork, but to the building's
        /// extra-adaptation work.
        /// </summary>
        private WorkBase LoadExtraAdaptationWork(Building buildingOnMap,
            ExtraAdaptationWorkSerializedInfo extraAdaptationWorkSerializedInfo)
        {
            ExtraAdaptationWork work = buildingOnMap.ExtraAdaptationWork;
            
            work.SetTimeToConstruct(extraAdaptationWorkSerializedInfo.TimeToConstruct);
            work.SetTimeConstructing(extraAdaptationWorkSerializedInfo.TimeConstructing);
            work.Cost = GetCurrentCost(extraAdaptationWorkSerializedInfo.TotalCost, extraAdaptationWorkSerializedInfo.UsedResources);
            work.TotalCost = extraAdaptationWorkSerializedInfo.TotalCost;
            work.UsedResources = extraAdaptationWorkSerializedInfo.UsedResources;
            work.Restart();

            work.SetConsumeResourceTime(extraAdaptationWorkSerializedInfo.ConsumeResourceTime);
            work.SetCurrentResourceTime(extraAdaptationWorkSerializedInfo.CurrentResourceTime);
            return work;
        }

        /// <summary>
        /// Returns the remaining cost for each resource in the total, where remaining is total
        /// minus used and a missing used entry counts as 0. For example, a total of wood 10 and
        /// stone 4 with used wood 3 gives wood 7 and stone 4. Resources found only in the used
        /// amounts are ignored, and a value goes negative when more was used than the total.
        /// </summary>
        private Dictionary<ResourceID, int> GetCurrentCost(Dictionary<ResourceID, int> costInTotal, Dictionary<ResourceID, int> usedResources)
        {
            Dictionary<ResourceID, int> currentCost = new Dictionary<ResourceID, int>();
            
            foreach (KeyValuePair<ResourceID, int> pair in costInTotal)
            {
                var resourceId = pair.Key;
                var allResources = 0;
                
                if (usedResources.ContainsKey(resourceId))
                {
                    allResources = usedResources[resourceId];
                }
                
                currentCost.Add(pair.Key, pair.Value - allResources);
            }

            return currentCost;
        }
    }
}
