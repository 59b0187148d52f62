/*
 * Keeps the registry of buildings and sorts them into an ID lookup, the adapted list, the
 * in-progress adaptation list, the scavenge-marked list and the interaction list. TryAddBuilding
 * subscribes to each building's state, destroy and work-cancel events. BuildingStateChanged then
 * turns state transitions into adaptation start, completion and abandonment bookkeeping, and
 * RemoveBuilding unsubscribes the building and clears it from every list. Some state is static and
 * outlives instances: the main headquarters, the adapted and living-place counters, and the
 * OnBuildingAdapted event. The constructor resets the counters and Dispose resets the rest. The
 * controller also cycles through same-draft buildings, manages the headquarters, hooks into
 * save/load and finds buildings by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Cameras;
using DialogueSystem.Runtime.Core;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Guns;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Signals;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Units.Workers.WorkSystem.Works;
using JutsuGamesConfig.Runtime;
using ScriptableObjectScripts.Radio;
using Serialization;
using Serialization.SaveLoaders;
using UI;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Controllers
{
    /// <summary>
    /// Exposes Buildings to object searching as searchable objects of SearchType.Building.
    /// </summary>
    public class BuildingsController : SerializableType, IObjectsContainer
    {
        /// <summary>
        /// Static, so listeners survive across controller instances until Dispose sets it to null;
        /// HandleFirstHeadquarterAdapt removes itself from it after the first headquarters.
        /// </summary>
        public static event Action<Building> OnBuildingAdapted;
        public event Action<Building> OnBuildingAbandon;
        public event Action<Building> OnBuildingStateChanged;

        public event Action<Building> BuildingAdded;
        public event Action<Building> BuildingRemoved;

        public event Action OnNoHq;

        /// <summary>
        /// Holds every building accepted by TryAddBuilding, in the order added, and is mirrored by
        /// _buildingsToId.
        /// </summary>
        public List<Building> Buildings { get; private set; }
        /// <summary>
        /// Holds buildings whose state reached Completed, with at most one entry each, inserted
        /// through AddSorted with the priority comparer; GetBestHouseToLive returns the first
        /// suitable entry in this order.
        /// </summary>
        private readonly List<Building> _adaptedBuildings = new List<Building>();
        public readonly StartAdaptCursor AdaptCursor = new StartAdaptCursor();

        public IReadOnlyDictionary<long, Building> BuildingsToId => _buildingsToId;
        public readonly List<Building> BuildingsMarkedForScavenge = new List<Building>();

        public SearchType SearchType => SearchType.Building;
        public Type ContainerObjectType => typeof(Building);
        public IReadOnlyList<ISearchableObject> Objects => Buildings;

        public IReadOnlyList<Building> AdaptedBuildings => _adaptedBuildings;
        /// <summary>
        /// Buildings that entered the Constructing state; an entry leaves when the building reaches
        /// Completed or is removed.
        /// </summary>
        public List<Building> AdaptingInProgressBuildingsList { get; private set; }
        public static Building MainHeadquarter { get; private set; }
        public bool IsMainHeadquarterExists => MainHeadquarter != null;
        public IReadOnlyList<Building> BuildingsWithInteraction => _buildingsWithInteraction;
        public int DeconstructedBuildingsCount { get; private set; }

        private readonly Dictionary<long, Building> _buildingsToId = new Dictionary<long, Building>();

        private static HousePriorityCompere _housePriorityCompere;

        private readonly WorkersRadio _workersRadio;
        private readonly AdaptController _adaptController;
        private readonly InputTipsController _inputTipsController;

        /// <summary>
        /// Holds at most one entry per building ID; a building is added on any state change except
        /// Empty and dropped on Rubble.
        /// </summary>
        private readonly List<Building> _buildingsWithInteraction = new List<Building>();

        [Inject] private SignalBus _signalBus;
        [Inject] private BuildingsLoader _buildingsLoader;
        [Inject] private AdaptConfig _adaptConfig;

        /// <summary>
        /// Goes up once per newly adapted building and down once per abandoned adapted building.
        /// </summary>
        public static int AdaptedBuildingsCount;
        /// <summary>
        /// Summed from each newly adapted building's living capacity at the moment of adaptation.
        /// </summary>
        public static int GuaranteedLivingPlacesForCitizens;

        [Inject]
        public BuildingsController(
            DialogueManager dialogueManager,
            WorkersRadio workersRadio,
            AdaptController adaptController,
            InputTipsController inputTipsController)
        {
            _workersRadio = workersRadio;
            _adaptController = adaptController;
            _inputTipsController = inputTipsController;
            dialogueManager.AddFunctionLibrary(this);

            Buildings = new List<Building>();
            AdaptingInProgressBuildingsList = new List<Building>();

            // These counters are static, so each new controller starts them again from zero.
            AdaptedBuildingsCount = 0;
            GuaranteedLivingPlacesForCitizens = 0;

            // Static Building event; Dispose clears Building's static events through
            // ClearStaticEvents.
            Building.OnSquadEnterAbandonedBuilding += MarkBuildingForScavenge;
            // Runs after the injected controllers are stored, because the cursor is given them
            // here.
            AdaptCursor.Init(this, _adaptController, _inputTipsController);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing static state stops a later controller from seeing a stale headquarters or
            // the old OnBuildingAdapted listeners.
            MainHeadquarter = null;
            OnBuildingAdapted = null;
            Building.ClearStaticEvents();
        }

        public bool TryAddBuilding(Building building)
        {
            if (building == null) return false;
            // A building flagged for destruction is destroyed at once and never registered, so
            // callers get false both for null and for such buildings.
            if (building.BuildingDestruction.ShouldBeDestroyed())
            {
                building.BuildingDestruction.DestroyImmediately();
                return false;
            }

            AddBuilding(building);
            return true;
        }

        /// <summary>
        /// Cycles through buildings with the same draft ID as currentBuilding: first the adapted
        /// buildings after it, then every in-progress one, then the adapted ones from the start.
        /// Example: adapted [A1, B1, A2] and in-progress [A3], all draft A except B1. From A2 the
        /// first loop finds nothing and the second returns A3; from A1 the first loop returns A2. A
        /// building in neither list is returned unchanged.
        /// </summary>
        public Building GetNextBuilding(Building currentBuilding)
        {
            int indexOfBuilding = _adaptedBuildings.IndexOf(currentBuilding);

            if (indexOfBuilding >= 0)
            {
                for (int i = indexOfBuilding + 1; i < AdaptedBuildings.Count; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }

                for (int i = 0; i < AdaptingInProgressBuildingsList.Count; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }

                // The bound includes the current index, so when nothing else matches the loop
                // returns currentBuilding itself.
                for (int i = 0; i <= indexOfBuilding; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }
            }
            else
            {
                // Mirrors the adapted branch for a building still being adapted: later in-progress
                // entries, then all adapted ones, then earlier in-progress ones.
                indexOfBuilding = AdaptingInProgressBuildingsList.IndexOf(currentBuilding);
                if (indexOfBuilding < 0) return currentBuilding;

                for (int i = indexOfBuilding + 1; i < AdaptingInProgressBuildingsList.Count; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }

                for (int i = 0; i < AdaptedBuildings.Count; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }

                // Stops before the current index, so the fallback is the final return of
                // currentBuilding.
                for (int i = 0; i < indexOfBuilding; i++)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }
            }

            return currentBuilding;
        }

        /// <summary>
        /// Mirror of GetNextBuilding that walks backwards: earlier adapted buildings, then
        /// in-progress ones from the end, then adapted ones from the end down to and including the
        /// current one.
        /// </summary>
        public Building GetPreviousBuilding(Building currentBuilding)
        {
            int indexOfBuilding = _adaptedBuildings.IndexOf(currentBuilding);

            if (indexOfBuilding >= 0)
            {
                for (int i = indexOfBuilding - 1; i >= 0; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }

                for (int i = AdaptingInProgressBuildingsList.Count - 1; i >= 0; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }

                for (int i = AdaptedBuildings.Count - 1; i >= indexOfBuilding; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }
            }
            else
            {
                indexOfBuilding = AdaptingInProgressBuildingsList.IndexOf(currentBuilding);
                if (indexOfBuilding < 0) return currentBuilding;

                for (int i = indexOfBuilding - 1; i >= 0; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }

                for (int i = AdaptedBuildings.Count - 1; i >= 0; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptedBuildings[i].Draft.Id))
                        return AdaptedBuildings[i];
                }

                // Stops above the current index, so the final return supplies currentBuilding when
                // it is the only match.
                for (int i = AdaptingInProgressBuildingsList.Count - 1; i > indexOfBuilding; i--)
                {
                    if (currentBuilding.Draft.Id.Equals(AdaptingInProgressBuildingsList[i].Draft.Id))
                        return AdaptingInProgressBuildingsList[i];
                }
            }

            return currentBuilding;
        }

        /// <summary>
        /// Building IDs must be unique, since Dictionary.Add throws on a repeated key.
        /// </summary>
        private void AddBuilding(Building building)
        {
            building.StateMachine.OnStateChanged += BuildingStateChanged;
            building.OnStructureDestroyed += RemoveBuilding;
            building.OnStructureWorkCanceled += HandleCancelStructureWork;

            Buildings.Add(building);
            _buildingsToId.Add(building.ID, building);

            BuildingAdded?.Invoke(building);
        }

        /// <summary>
        /// Only a cancelled BuildStructureWork on a Building is handled. The selected structure
        /// starts as the cancelled building and becomes the largest-volume building among it and
        /// the in-progress list; ties keep the earlier one. Example: cancelled volume 50,
        /// in-progress volumes 30 and 80: 80 is selected, so the signal says the cancelled building
        /// is not the largest. Partial adaptation is reported when 80 reaches
        /// MinVolumeForPartialAdapt.
        /// </summary>
        private void HandleCancelStructureWork(WorkBase workBase)
        {
            if (workBase is BuildStructureWork buildStructureWork)
            {
                Building building = buildStructureWork.Enterable as Building;

                // Unity's object truth test is false for null and for destroyed objects.
                if (!building) return;
                Building selectedStructure = building;
                for (int i = 0; i < AdaptingInProgressBuildingsList.Count; i++)
                {
                    Building checkedBuilding = AdaptingInProgressBuildingsList[i];
                    if(selectedStructure.Volume < checkedBuilding.Volume) selectedStructure = checkedBuilding;
                }

                bool willBeProcessedByPartialAdapt = selectedStructure.Volume >= _adaptConfig.MinVolumeForPartialAdapt;
                _signalBus.Fire(
                    new CancelAdaptationSignal(building, selectedStructure.ID == building.ID, willBeProcessedByPartialAdapt));
            }
        }

        /// <summary>
        /// Routes each transition into the adaptation bookkeeping and then updates the interaction
        /// list. For Ruined the abandon step runs first, so OnBuildingRuined counts headquarters
        /// without the ruined building.
        /// </summary>
        private void BuildingStateChanged(Structure structure)
        {
            var building = (Building)structure;

            var state = building.StateMachine.CurrentState.StateType;
            switch (state)
            {
                case StructureStateType.Abandoned:
                    OnAdaptedBuildingAbandon(building);
                    break;
                case StructureStateType.Constructing:
                    OnAdaptationStarted(building);
                    break;
                case StructureStateType.Completed:
                    BuildingAdapted(building);
                    break;
                case StructureStateType.Ruined:
                    OnAdaptedBuildingAbandon(building);
                    OnBuildingRuined(building);
                    break;
                case StructureStateType.Deconstructing:
                    OnAdaptedBuildingAbandon(building);
                    break;
                case StructureStateType.Demolishing:
                    OnAdaptedBuildingAbandon(building);
                    break;
                case StructureStateType.None:
                case StructureStateType.Empty:
                case StructureStateType.Repairing:
                case StructureStateType.Placing:
                case StructureStateType.Rubble:
                case StructureStateType.ExtraAdapting:
                case StructureStateType.Deadaptation:
                    break;
                default:
                    // Every enum value must be listed above; an unlisted new state throws here.
                    throw new ArgumentOutOfRangeException();
            }

            if (state != StructureStateType.Empty)
                AddBuildingWithInteraction(building);
            if (state == StructureStateType.Rubble)
                RemoveBuildingWithInteractionById(building.ID);
            OnBuildingStateChanged?.Invoke(building);
        }

        /// <summary>
        /// Only demolition by TNT or disassembly counts toward DeconstructedBuildingsCount; any
        /// other reason just removes the building.
        /// </summary>
        private void RemoveBuilding(Structure structure, DestroyReason destroyReason)
        {
            if (destroyReason == DestroyReason.DemolishedByTnt ||
                destroyReason == DestroyReason.Disassembled)
            {
                DeconstructedBuildingsCount++;
            }

            RemoveBuilding((Building)structure);
        }

        /// <summary>
        /// Unsubscribing first stops further callbacks from this building. BuildingRemoved fires
        /// before the adapted list is cleaned, so its handlers still find the building in
        /// AdaptedBuildings.
        /// </summary>
        public void RemoveBuilding(Building building)
        {
            building.StateMachine.OnStateChanged -= BuildingStateChanged;
            building.OnStructureDestroyed -= RemoveBuilding;
            building.OnStructureWorkCanceled -= HandleCancelStructureWork;


            Buildings.Remove(building);
            _buildingsToId.Remove(building.ID);

            BuildingRemoved?.Invoke(building);

            // A removed building also leaves the in-progress list here.
            AdaptingInProgressBuildingsList.Remove(building);
            // OnAdaptedBuildingAbandon also returns early for buildings not in the adapted list.
            if (building.IsAdapting || building.IsDone)
            {
                OnAdaptedBuildingAbandon(building);
            }

            RemoveBuildingMarkedForScavengeById(building.ID);
        }

        private void OnAdaptationStarted(Building startedAdaptBuilding)
        {
            // Once adaptation starts, the building leaves the scavenge list.
            AdaptingInProgressBuildingsList.Add(startedAdaptBuilding);
            RemoveBuildingMarkedForScavengeById(startedAdaptBuilding.ID);
        }

        /// <summary>
        /// Raised from the static squad-enter event; entries are dropped when adaptation starts or
        /// completes, or when the building is removed.
        /// </summary>
        public void MarkBuildingForScavenge(Building scavengedBuilding)
        {
            BuildingsMarkedForScavenge.Add(scavengedBuilding);
        }

        private void BuildingAdapted(Building building)
        {
            // This guard means a repeated Completed transition changes no count and raises no
            // event.
            if (IsBuildingAdapted(building)) return;

            _adaptedBuildings.AddSorted(building, _housePriorityCompere);
            AdaptedBuildingsCount++;

            OnBuildingAdapted?.Invoke(building);

            RemoveBuildingMarkedForScavengeById(building.ID);

            // Capacity depends on the building's volume and its current partial-adaptation value.
            var extraLivingQuarters = building.Draft.GetLivingCapacity(building.Volume, building.PartialBuildingHandler.CurrentPartialValue);
            GuaranteedLivingPlacesForCitizens += extraLivingQuarters;

            if (AdaptingInProgressBuildingsList.Contains(building))
                AdaptingInProgressBuildingsList.Remove(building);
        }


        private void AddBuildingWithInteraction(Building building)
        {
            // Removing before adding keeps one entry per ID and moves the building to the end of
            // the list.
            RemoveBuildingWithInteractionById(building.ID);
            _buildingsWithInteraction.Add(building);
        }

        public void RemoveBuildingWithInteractionById(long buildingId)
        {
            // A missing ID leaves the list unchanged.
            int id = _buildingsWithInteraction.FindIndex(x => x.ID == buildingId);

            if (id >= 0)
                _buildingsWithInteraction.RemoveAt(id);
        }

        private void RemoveBuildingMarkedForScavengeById(long buildingId)
        {
            int id = BuildingsMarkedForScavenge.FindIndex(x => x.ID == buildingId);

            if (id >= 0)
                BuildingsMarkedForScavenge.RemoveAt(id);
        }

        private void OnAdaptedBuildingAbandon(Building building)
        {
            // This guard stops AdaptedBuildingsCount from dropping for a building that was never
            // counted. The event fires after removal but before the decrement, so its listeners
            // read the old static count.
            if (!IsBuildingAdapted(building)) return;

            _adaptedBuildings.Remove(building);
            OnBuildingAbandon?.Invoke(building);
            AdaptedBuildingsCount--;
        }

        private bool IsBuildingAdapted(Building building)
        {
            return _adaptedBuildings.Contains(building);
        }

        /// <summary>
        /// Counts the adapted buildings still flagged IsHq and raises OnNoHq when none remain.
        /// Otherwise, if the ruined building was the main headquarters, the first other adapted
        /// building with the headquarters draft ID takes its place. The count uses IsHq while the
        /// replacement search uses the draft ID.
        /// </summary>
        private void OnBuildingRuined(Building building)
        {
            int hqCount = 0;
            for (int i = 0; i < _adaptedBuildings.Count; i++)
            {
                if (_adaptedBuildings[i].IsHq)
                    hqCount++;
            }

            if (hqCount == 0)
            {
                OnNoHq?.Invoke();
                return;
            }

            if (building != MainHeadquarter) return;
            Building hq = GetAdaptedHeadquarters().FirstOrDefault(x => x != building);
            if (hq != null)
                ResetMainHeadquarter(hq);
            else
                Debug.LogError("Cant setup new Main Hq");
        }

        /// <summary>
        /// Uses the same draft ID literal that HandleFirstHeadquarterAdapt checks.
        /// </summary>
        public List<Building> GetAdaptedHeadquarters() => GetAdaptedBuildingsOfType("bld_hq");

        public List<Building> GetAdaptedBuildingsOfType(string type)
        {
            return _adaptedBuildings.FindAll(x => x.Draft.Id == type);
        }

        /// <summary>
        /// Buildings with any other draft ID are ignored. For a headquarters, the main headquarters
        /// is set before the starting resources and the signal, and then the handler leaves the
        /// static event so later headquarters skip this setup.
        /// </summary>
        public void HandleFirstHeadquarterAdapt(Building building)
        {
            if (building.Draft.Id == "bld_hq")
            {
                building.DestroyPois();
                SetMainHeadquarter(building);
                AddStartingResourcesToHq(building);

                _signalBus.Fire(new FirstHqAdaptedSignal(building));

                OnBuildingAdapted -= HandleFirstHeadquarterAdapt;
            }
        }

        private void AddStartingResourcesToHq(Building building)
        {
            var startingResources = Configs.GetConfig<EconomyConfig>().startingResources;
            foreach (var quantity in startingResources)
            {
                // The cast to int drops any fractional part of the configured amount.
                building.ResourcesContainer.AddCrates(quantity.resourceType, (int) quantity.value);
            }
        }

        /// <summary>
        /// Sums over all registered buildings with a living-quarters module, whatever their
        /// adaptation state, so it can differ from GuaranteedLivingPlacesForCitizens.
        /// </summary>
        public int GetLivingQuartersCapacity()
        {
            int capacity = 0;
            for (int i = 0; i < Buildings.Count; i++)
            {
                if (!Buildings[i].Draft.HasLivingQuartersModule) continue;
                var extraLivingQuarters =
                    Buildings[i].Draft.GetLivingCapacity(Buildings[i].Volume, Buildings[i].PartialBuildingHandler.CurrentPartialValue);
                capacity += extraLivingQuarters;
            }

            return capacity;
        }

        public void PrepareAdaptCursor(PlaceableObjectDraft buildingDraft, Action OnCursorDeselected = null)
        {
            // Clears the current selection before the cursor takes the new draft.
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            AdaptCursor.SetObjectToAdapt(buildingDraft);
            // The deselect callback is attached only when the cursor is newly selected, and one
            // left from an earlier call is removed first, so repeated calls do not stack handlers.
            if (!GameInput.CursorsManager.IsCursorSelected(AdaptCursor))
            {
                AdaptCursor.OnDeselect -= OnCursorDeselected;
                if (OnCursorDeselected != null)
                    AdaptCursor.OnDeselect += OnCursorDeselected;
                GameInput.CursorsManager.SelectCursor(AdaptCursor, true);
            }
        }

        /// <summary>
        /// Expects osmId to be registered; GetBuildingById returns null for an unknown ID.
        /// </summary>
        public void AdaptBuildingImmediatelyById(long osmId, PlaceableObjectDraft placeableObjectDraft,
                                                 AdaptationStyle adaptationStyle = AdaptationStyle.Vertical,
                                                 float partialValue = 1f) => GetBuildingById(osmId).AdaptImmediately(placeableObjectDraft, adaptationStyle, partialValue);

        /// <summary>
        /// Returns the first adapted building, in priority order, that is done and has space for a
        /// citizen. After that it falls back to the main headquarters, and with no headquarters it
        /// logs and takes Buildings[0], which needs at least one registered building.
        /// </summary>
        public Building GetBestHouseToLive()
        {
            for (int i = 0; i < AdaptedBuildings.Count; i++)
            {
                if (AdaptedBuildings[i].IsDone && AdaptedBuildings[i].HasSpaceForCitizen())
                    return AdaptedBuildings[i];
            }

            if (MainHeadquarter == null)
            {
                Debug.LogError("There is no building with space for citizens, and main hq don't exist");
                return Buildings[0];
            }

            return MainHeadquarter;
        }

        /// <summary>
        /// The serialized snapshot is built from this controller and stored on the save signal's
        /// data.
        /// </summary>
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            BuildingsControllerSerialized bcSerialized = new BuildingsControllerSerialized();
            bcSerialized.Serialize(this);

            saveSignal.SaveData.BuildingsControllerSerialized = bcSerialized;
        }

        public override void Load() => _buildingsLoader.Load();

        /// <summary>
        /// HqLoadedSignal fires only when the first headquarters is set here, whereas
        /// ResetMainHeadquarter fires it on every change. Both write the dialogue global variables,
        /// and reading GetEntrances()[0] needs at least one entrance.
        /// </summary>
        public void SetMainHeadquarter(Building hqBuilding)
        {
            bool isFirstInit = MainHeadquarter == null;
            MainHeadquarter = hqBuilding;
            if (isFirstInit)
                _signalBus.Fire<HqLoadedSignal>();

            GlobalVariables.Instance.SetVariableValue("Hq", MainHeadquarter);
            GlobalVariables.Instance.SetVariableValue("HqEntrancePosition", MainHeadquarter.GetEntrances()[0]);
        }

        private void ResetMainHeadquarter(Building hqBuilding)
        {
            MainHeadquarter = hqBuilding;

            _signalBus.Fire<HqLoadedSignal>();
            GlobalVariables.Instance.SetVariableValue("Hq", MainHeadquarter);
            GlobalVariables.Instance.SetVariableValue("HqEntrancePosition", MainHeadquarter.GetEntrances()[0]);
        }

        /// <summary>
        /// On a miss this logs the ID with the current central tile and returns null.
        /// </summary>
        public Building GetBuildingById(long id)
        {
            if (_buildingsToId.TryGetValue(id, out var building)) return building;

            Debug.LogError($"Can't find the building with id: {id} at central tile: {SaveHandler.Coordinates}");
            return null;
        }

        /// <summary>
        /// long.Parse throws for text that is not a whole number in the range of long.
        /// </summary>
        public Building GetBuildingById(string osmId) => GetBuildingById(long.Parse(osmId));

        /// <summary>
        /// Searches only adapted buildings, linearly, and returns null when none matches.
        /// </summary>
        public Building GetAdaptedBuildingsById(long houseId)
        {
            foreach (Building building in _adaptedBuildings)
            {
                if (building.ID == houseId) return building;
            }

            return null;
        }

        /// <summary>
        /// Maps the 2D position to the ground plane (x, 0, y) and checks a 10-unit sphere. It
        /// returns the first overlapping collider that carries a Building, in the order Physics
        /// reports them, which is not by distance.
        /// </summary>
        public Building GetBuildingByPosition(Vector2 position)
        {
            var colliders = Physics.OverlapSphere(new Vector3(position.x, 0, position.y), 10f, 256);

            foreach (Collider collider in colliders)
            {
                if (collider.TryGetComponent(out Building building))
                    return building;
            }

            return null;
        }

        /// <summary>
        /// Casts down from 1000 units above position for 1000 units, so only hits between that
        /// height and position's own height count. A hit whose collider has no Building component
        /// still returns true with a null building.
        /// </summary>
        public static bool TryGetBuilding(Vector3 position, out Building building)
        {
            building = null;
            if (Physics.Raycast(position + new Vector3(0, 1000, 0), Vector3.down, out var hit, 1000,
                1 << LayerMask.NameToLayer("Building")))
            {
                building = hit.collider.GetComponent<Building>();
                return true;
            }

            return false;
        }

        public static void CenterOnMainHq()
        {
            // Unity's object check skips centring when there is no headquarters or it was
            // destroyed.
            if(MainHeadquarter)
                GameCamera.Active.CenterOnObjectWithCamZoom(MainHeadquarter.transform, false);
        }
    }
}
