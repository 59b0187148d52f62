/*
 * Gathers developer console commands and events-system methods into one Zenject-managed object
 * whose bodies mostly forward to injected gameplay controllers. The constructor registers the
 * attributed methods with CommandsRegistrar and publishes the instance through Instance. Zenject
 * then fills the [Inject] fields and calls StaticFields, which stores GroupsConfig in a static
 * field for the static autocomplete providers and hands the instance to the dialogue manager. Many
 * commands do not act at once: they install a cursor through CursorsManager, and the action runs
 * when the player clicks a map position or a clickable object. Methods marked EventMethod serve as
 * event conditions and actions, and several name a companion that takes string parameters, parses
 * them and writes the outcome into a WrappedBool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Achievements;
using Commands.Attributes;
using DecisionPopup;
using GameCustomization;
using Expedition;
using EventsSystem;
using EventsSystem.Conditions.ConditionsType;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Missions;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding.Walls;
using Serialization.Data;
using Gameplay.Core.EnterableSystem;
using Gameplay.Immigrants;
using Gameplay.Mood;
using Gameplay.ObjectsSearching;
using GameInput.Debug;
using Gameplay.Vehicles;
using GameInput;
using Gameplay.Military;
using Gameplay.Rebuilding;
using Controllers.CharacterLogic;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Data.Building;
using Gameplay.Research;
using Gameplay.Stats;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.States;
using Gameplay.Units.Spawning;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Player;
using Gameplay.Units.Orders;
using Gameplay.Units.Workers;
using Gameplay.Units.Swarms;
using Gameplay.Units.Interfaces;
using Gameplay.GameResources;
using Gameplay.Units.Player.Workers;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using Cameras;
using Controllers;
using DialogueSystem.Runtime.Core;
using Gameplay.Buildings;
using Gameplay.CollisionDetections;
using Gameplay.Units.Enemy;
using Controllers.Time;
using Controllers.Weather;
using Expedition;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapEssentials.TileCulling;
using MapEssentials.From112.WebServices;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.Utils.Async;
using MapOperator.Runtime.Utils.Extensions;
using SpawnSystem;
using TransmissionSystem;
using UI.Missions.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;
using Utilities.Extensions;
using Zenject;
using EventMarker = EventsSystem.EventMarker;
using EventsSystemController = EventsSystem.EventsSystemController;
using Task = System.Threading.Tasks.Task;
using EventsSystem.Conditions;
using Opencoding.CommandHandlerSystem;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Tree = Gameplay.ObjectOnMap.Tree;
using ConditionsType = EventsSystem.Conditions.ConditionsType;
using static SpawnSystem.SpawnSettings;
using static LogPrinter;

namespace Commands
{
    /// <summary>
    /// Game console command handler.
    /// </summary>
    public class GameConsoleCommandHandler : System.IDisposable
    {
        [Inject] private TimeController _timeController;
        [Inject] private SquadsController _squadsController;
        [Inject] private GroupsController _groupsController;
        [Inject] private FarmlandsController _farmlandsController;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private WallsController _wallsController;
        [Inject] private GatesController _gatesController;
        [Inject] private TowersController _towersController;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private Vehicle.Factory _vehicleFactory;
        [Inject] private Map _map;
        [Inject] private TransmissionManager _transmissionManager;
        [Inject] private EventsSystemController _eventsSystemController;
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private WorkersController _workersController;
        [Inject] private WorkController _workController;
        [Inject] private ObjectCullingManager _objectCullingManager;
        [Inject] private GroupBuilder _groupBuilder;
        [Inject] private SquadsConfig _squadsConfig;
        [Inject] private ImmigrantsSpawner _immigrantsSpawner;
        [Inject] private VehiclesController _vehiclesController;
        [Inject] private ResearchController _researchController;
        [Inject] private SignalBus _signalBus;
        [Inject] private ImmigrantsController _immigrantsController;
        [Inject] private MoodController _moodController;
        [Inject] private SwarmSpawner _swarmSpawner;
        [Inject] private WeatherController _weatherController;
        [Inject] private ExpeditionTileSeeker _expeditionTileSeeker;
        [Inject] private ExpeditionGridController _expeditionGridController;
        [Inject] private ExpeditionTilesInteraction _expeditionTilesInteraction;
        [Inject] private VirtualGroupsController _virtualGroupsController;
        [Inject] private IdProvider _idProvider;
        [Inject] private AchievementsManager _achievementsManager;
        [Inject] private CharactersConverter _charactersConverter;
        [Inject] private ObjectsFinder _objectsFinder;
        [Inject] private SpawnSystemController _spawnSystemController;
        [Inject] private GroupSpawnPointsController _groupSpawnPointsController;
        [Inject] private DecisionPopupController _decisionPopupController;
        [Inject] private GameCustomize _gameCustomize;
        [Inject] private MilitaryBackupController _militaryBackupController;
        [Inject] private CitizensController _citizensController;
        [Inject] private CurrentGameCustomize _currentGameCustomize;
        [Inject] private LandsContainer _landsContainer;
        
        /// <summary>
        /// Static so that static members such as GetGroupsTypes can read it without an instance. It
        /// is assigned only in StaticFields, so any lookup through GroupsConfig made before
        /// injection runs sees null. If several handlers are injected, the last one to run
        /// StaticFields sets the value.
        /// </summary>
        private static GroupsConfig _groupsConfig;
        /// <summary>
        /// Comes from the StaticFields injection method, not from a field attribute. Only
        /// SetTimeSpeed reads it.
        /// </summary>
        private TimeChangerController _timeChangerController;
        /// <summary>
        /// Remembers the fog objects that SwitchFogOfWar(false) deactivated.
        /// GameObject.FindGameObjectsWithTag returns only active objects, so turning the fog back
        /// on has to reuse this array rather than search again.
        /// </summary>
        private GameObject[] _inactiveFoWObjects;
        
        /// <summary>
        /// Read-only view of the static config, used by every command that resolves a group draft
        /// by name.
        /// </summary>
        private static GroupsConfig GroupsConfig => _groupsConfig;

        /// <summary>
        /// Points at the most recently constructed handler, because the constructor overwrites it
        /// each time.
        /// </summary>
        public static GameConsoleCommandHandler Instance { get; private set; }
        
        /// <summary>
        /// Runs before Zenject fills the [Inject] fields. A command invoked between construction
        /// and injection would therefore find null controllers.
        /// </summary>
        public GameConsoleCommandHandler()
        {
            // The menu handler's commands are removed by type before this instance's attributed
            // methods are registered.
            CommandsRegistrar.UnregisterCommands(typeof(MenuConsoleCommandsHandler));
            CommandsRegistrar.RegisterCommands(this);
            Instance = this;
        }

        /// <summary>
        /// Removes this instance's commands so the console stops calling into a disposed handler.
        /// </summary>
        public void Dispose()
        {
            CommandsRegistrar.UnregisterCommands(this);
        }

        /// <summary>
        /// Zenject calls [Inject] methods after it fills the fields, so the injected controllers
        /// are already set when this runs.
        /// </summary>
        [Inject]
        private void StaticFields(GroupsConfig groupsConfig, 
            TimeChangerController timeChangerController,
            DialogueManager dialogueManager)
        {
            _groupsConfig = groupsConfig;
            _timeChangerController = timeChangerController;
            
            // Gives this instance to the dialogue manager as a function library, which exposes the
            // handler to dialogue as well as to the console.
            dialogueManager.AddFunctionLibrary(this);
        }

        [GameCommand(CommandAvailability = CommandAvailability.Full)]
        public void SendBroadcast()
        {
            _immigrantsController.StartBroadcastInviteSystem();
        }
        
        [GameCommand(Unlocked = true)]
        public void GetBuildingsCount()
        {
            // Counts the buildings that BuildingsController tracks, not the objects found by a
            // scene search.
            Debug.LogError("Buildings count: "+_buildingsController.Buildings.Count);
        }
        
        [GameCommand(Unlocked = true)]
        public void GetTreesCount(bool includeInactive = false)
        {
            // With the default includeInactive of false, only active trees are counted. Passing
            // true also counts trees hidden by SetTreesState(false).
            var trees = SceneComponentsFinder.GetObjectsWithComponent<Tree>(includeInactive);
            
            Debug.LogError("Trees count: "+trees.Count);
        }
        
        /// <summary>
        /// Autocomplete source for StartAction and DoesActionHappen. It lists the file names found
        /// under the action path of the events-system serializer.
        /// </summary>
        public static IEnumerable<string> GetActionsIds()
        {
            return EventsSystemSerializer.GetFileNamesOfPath(EventsSystemSerializer.ActionPath);
        }
        
        [GameCommand(Unlocked = true)]
        public void UnlockCamera()
        {
            GameCamera.Active.Unblock();
        }
        
        [GameCommand(Unlocked = true)]
        public void SetClosestCamPosY(float closestPosY)
        {
            // Clamps the value to the range 1 to 150 before storing it as the temporary minimum
            // camera height. For example, 0.5 becomes 1 and 200 becomes 150.
            var clamped = Mathf.Clamp(closestPosY,1f,150f);
            GameCamera.Active.GameCameraParameters.TempMinY = clamped;
        }

        [GameCommand(Unlocked = true)]
        public void ShowDebugZoomInfo()
        {
            // When no viewer is found, the camera shows its own zoom info instead.
            ZoomInfoViewer viewer = Object.FindObjectOfType<ZoomInfoViewer>();
            if (viewer == null)
            {
                GameCamera.Active.ShowDebugZoomInfo();
            }
            else
            {
                if(!viewer.gameObject.activeSelf)
                    viewer.gameObject.SetActive(true);
            }
        }
        
        [GameCommand(Unlocked = true)]
        public void SetCameraZoomLevel(int zoomIdx)
        {
            // The index selects an entry from the camera's zoom parameters, and the camera then
            // moves to that zoom's minY height.
            var zoom = GameCamera.Active.GameCameraParameters.GetZoom(zoomIdx);
            GameCamera.Active.MoveToZoom(zoom.minY);
        }

        [GameCommand(Unlocked = true)]
        public void SetDefaultCursor()
        {
            CursorsManager.SelectDefaultCursor();
        }
        
        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Alpha)]
        public void SaveGame()
        {
            PrintLog("Saving the game started from the Command Console", "SAVE SYSTEM - ");
            // Free space is checked before anything is written. When the check fails, the player
            // sees the no-space popup and no save starts.
            if (SaveHandler.IsThereMinimumSpaceToSave())
            {
                // The save task is discarded after WrapErrors is applied to it, so the command
                // returns before saving finishes.
                _ = SaveHandler.SaveGame(_map).WrapErrors();
            }
            else
            {
                _decisionPopupController.ShowThereIsNoSpacePopup();
            }
        }

        [GameCommand(Unlocked = true)]
        public void SetTreesState(bool state)
        {
            // The following toggles share SetObjectsOfTypeState and differ only in the component
            // type they search for.
            SetObjectsOfTypeState<Tree>(state);
        }

        [GameCommand(Unlocked = true)]
        public void SetDebrisState(bool state)
        {
            SetObjectsOfTypeState<Debris>(state);
        }
        
        [GameCommand(Unlocked = true)]
        public void SetStreetlightsState(bool state)
        {
            SetObjectsOfTypeState<Streetlight>(state);
        }
        
        [GameCommand(Unlocked = true)]
        public void SetVehiclesState(bool state)
        {
            SetObjectsOfTypeState<Vehicle>(state);
        }
        
        [GameCommand(Unlocked = true)]
        public void SetWreckedCarsState(bool state)
        {
            SetObjectsOfTypeState<WreckedVehicle>(state);
        }
        
        [GameCommand(Unlocked = true)]
        public void SetBuildingsState(bool state)
        {
            // Only buildings registered with BuildingsController are toggled. Building objects
            // that are not in that list are left unchanged.
            var buildings = _buildingsController.Buildings;

            foreach (var building in buildings)
            {
                building.gameObject.SetActive(state);
            }
        }
        
        [GameCommand(Unlocked = true)]
        public void SetGroundDecorationsState(bool state)
        {
            // Selects objects by substring of their name. string.Contains is ordinal and
            // case-sensitive, so "wooden_box_02" matches but "Box_01" does not.
            var groundDecorations = new List<GameObject>();
            var scene = SceneManager.GetActiveScene();

            foreach (var rootGameObject in scene.GetRootGameObjects())
            {
                // GetComponentsInChildren with true includes inactive children, so objects hidden
                // by an earlier call are found again when state is true.
                foreach (var transform in rootGameObject.transform.GetComponentsInChildren<Transform>(true))
                {
                    if (transform.name.Contains("box") || transform.name.Contains("barrel") 
                                                       || transform.name.Contains("fountain") || transform.name.Contains("ladder") 
                                                       || transform.name.Contains("trash"))
                    {
                        groundDecorations.Add(transform.gameObject);
                    }
                }
            }

            foreach (var groundDecoration in groundDecorations)
            {
                groundDecoration.SetActive(state);
            }
        }
        
        [GameCommand(Unlocked = true)]
        public void SetEntrancesState(bool state)
        {
            var entrances = new List<GameObject>();
            var scene = SceneManager.GetActiveScene();

            foreach (var rootGameObject in scene.GetRootGameObjects())
            {
                foreach (var transform in rootGameObject.transform.GetComponentsInChildren<Transform>(true))
                {
                    // Unlike the decoration search, this one needs the name to equal "Entrance"
                    // exactly.
                    if (transform.name == "Entrance")
                    {
                        entrances.Add(transform.gameObject);
                    }
                }
            }

            foreach (var entrance in entrances)
            {
                entrance.SetActive(state);
            }
        }
        
        [GameCommand(Unlocked = true)]
        public void SetCullingManagerState(bool state)
        {
            _objectCullingManager.SetState(state);
        }

        /// <summary>
        /// Searches with includeInactive set to true, so a call with true can reactivate objects
        /// that an earlier call with false deactivated.
        /// </summary>
        private void SetObjectsOfTypeState<T>(bool state) where T : Component
        {
            var objects = SceneComponentsFinder.GetObjectsWithComponent<T>(true);
            foreach (var o in objects)
            {
                o.gameObject.SetActive(state);
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CompleteActiveMissions()
        {
            _eventsSystemController.CompleteActiveMissions();
        }

        [GameCommand(Unlocked = true)]
        public void SetEventsSystemState(bool state = false, bool saveInPrefs = true)
        {
            _eventsSystemController.SetActive(state, saveInPrefs);
        }
        
        [GameCommand(Unlocked = true)]
        public bool CheckCondition([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetConditionsId))] string conditionId)
        {
            // Loads the condition from its serialized file by id and evaluates it against the live
            // events controller. The console receives the boolean result.
            return EventDraft.CheckCondition(EventsSystemSerializer.LoadCondition(conditionId), _eventsSystemController);
        }

        /// <summary>
        /// Autocomplete source for CheckCondition, built from file names under the condition path.
        /// </summary>
        public static IEnumerable<string> GetConditionsId()
        {
            return EventsSystemSerializer.GetFileNamesOfPath(EventsSystemSerializer.ConditionPath);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void ScavengeAllBuildings()
        {
            // The summary container only collects totals for the log below. Nothing in it is kept
            // after the method returns.
            var summary = new ResourcesContainer(100000000);

            foreach (var building in _buildingsController.Buildings)
            {
                if(building == null)
                    continue;
                // Skips buildings in any state other than Abandoned.
                if(building.StateMachine.CurrentState.StateType != StructureStateType.Abandoned)
                    continue;
                
                // Scavenging is started and ended at once with resource generation on. The
                // building's container is then added to the summary.
                building.InitializeAndEndScavengeWork(true);
                
                summary.AddFromContainer(building.ResourcesContainer);
            }

            UnityEngine.Debug.Log("Total Resources");
            foreach (var resource in summary.Resources)
            {
                // Resource types with a zero or negative total are left out of the log.
                if(resource.Value <= 0)
                    continue;
                UnityEngine.Debug.Log($"{resource.Key} -- {resource.Value}");
            }
            UnityEngine.Debug.Log("----------------------");
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void ScavengeAllExpeditions()
        {
            var summary = new ResourcesContainer(100000000);
            // Only tiles in AvailableExpeditionTiles are visited, and null entries are skipped.
            foreach (var expeditionTile in _expeditionGridController.AvailableExpeditionTiles)
            {
                if(expeditionTile == null)
                    continue;
                
                // Unlike ScavengeAllBuildings, this only initializes the scavenge work. The totals
                // therefore reflect what each tile's container holds right after initialization.
                expeditionTile.InitializeScavengeWork();
                
                summary.AddFromContainer(expeditionTile.ResourcesContainer);
            }
            UnityEngine.Debug.Log("Total Resources");
            foreach (var resource in summary.Resources)
            {
                if(resource.Value <= 0)
                    continue;

                UnityEngine.Debug.Log($"{resource.Key} -- {resource.Value}");
            }
            UnityEngine.Debug.Log("----------------------");
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void UnlockAllExpeditionTiles()
        {
            foreach (var tileKeyValPair in _expeditionTilesInteraction.Tiles)
            {
                // Enable is called only on tiles whose interaction is off, so tiles that are
                // already enabled are not touched again.
                if(!tileKeyValPair.Value.IsInteractionEnable)
                    tileKeyValPair.Value.Enable();
            }
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void AddResourcesToBuilding(ResourceID resourceID, float quantity = 1f)
        {
            // Installs a cursor that waits for a click on a Building. The resource is added to
            // that building's container at click time, and quantity defaults to 1.
            CursorsManager.SelectCursor(new InvokeActionOnClickable<Building>(building =>
            {
                building.ResourcesContainer.AddResource(resourceID, quantity);
            }));
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void DiscardResourcesFromBuilding(ResourceID resourceID, float quantity = 1f)
        {
            CursorsManager.SelectCursor(new InvokeActionOnClickable<Building>(building =>
            {
                // Mirror of AddResourcesToBuilding that removes from the clicked building's
                // container instead.
                building.ResourcesContainer.RemoveResource(resourceID, quantity);
            }));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CreateResourceCursor(ResourceID type = ResourceID.res_wood, float amount = 1f)
        {
            // The crate is created at the clicked world position with the chosen type and amount.
            // The defaults are one unit of wood.
            CursorsManager.SelectCursor(new InstantiateObjectCursor(position =>
            {
                _resourcesController.Create(new ResourceCrate(type, amount), position);
            }));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void DestroyResourceCursor()
        {
            CursorsManager.SelectCursor(new InvokeActionOnClickable<Gameplay.GameResources.Resource>(resource =>
            {
                // Destroys the clicked resource and tags the destruction with the ConsoleCommand
                // reason.
                resource.Destroy(Gameplay.GameResources.Resource.DestroyReason.ConsoleCommand);
            }));
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SetTimeSpeed(float timeSpeed)
        {
            // Goes through the time changer, not TimeController, so the speed multiplier is
            // applied by that controller.
            _timeChangerController.SetSpeedMultiplier(timeSpeed, true);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("SetHour")]
        public void SetHour(int hour)
        {
            _timeController.SetHour(hour);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("SetDay")]
        public void SetDay(int day)
        {
            _timeController.SetDay(day);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void KillAllGroups()
        {
            // Walks squad indices from the last to the first using the static count. If killing a
            // squad removes it from the controller, this order keeps the remaining lower indices
            // valid.
            for (var i = SquadsController.AllSquadCount - 1; i >= 0; i--)
            {
                _squadsController.GetSquadByIdx(i).KillAllCharacters();
            }
            
            // Hordes are killed separately from squads, through the groups controller.
            _groupsController.KillAllHordes();
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        private void ShowAllGroups()
        {
            // Both real groups and virtual groups are shown.
            foreach (var group in _groupsController.Groups)
            {
                group.Show();
            }
            
            foreach (var group in _virtualGroupsController.Groups)
            {
                group.Show();
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnSquadAtCursor(VehicleType vehicleType = VehicleType.ve_sedan)
        {
            // Spawns a squad of four characters at the clicked position. SpawnBigSquadAtCursor
            // does the same with fifteen.
            CursorsManager.SelectCursor(new InstantiateObjectCursor(vector3 => SpawnSquadAt(vector3, 4, vehicleType)));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnBigSquadAtCursor(VehicleType vehicleType = VehicleType.ve_sedan)
        {
            CursorsManager.SelectCursor(new InstantiateObjectCursor(vector3 => SpawnSquadAt(vector3, 15, vehicleType)));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public Group SpawnSquadAt(Vector3 position, int count, VehicleType vehicleType = VehicleType.ve_sedan)
        {
            // Console entry point for an explicit position and character count. It returns the
            // built group so callers can use it.
            return CreateRandomSquadWithVehicleTypeAt(vehicleType, position, count);
        }
        
        private Group CreateRandomSquadWithVehicleTypeAt(
            VehicleType vehicleType, 
            Vector3 position,
            int charactersCount)
        {
            // The builder is a shared injected instance, so Clear runs first to drop settings left
            // over from an earlier build. The squad then gets its characters, houses, position and
            // vehicle before Build applies the squad draft.
            return _groupBuilder.Clear()
                .SetCharactersCountToCreate(charactersCount)
                .AssignHouses()
                .SetPosition(position)
                .AssignVehicle(vehicleType)
                .Build(_squadsConfig.GroupDraft);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public Group SpawnSquadAtLatLon(double lat, double lon, VehicleType vehicleType = VehicleType.ve_sedan)
        {
            // GeoCoordinate takes longitude first and latitude second. The point is converted to
            // Mercator meters, then into the map's Unity space, and the XZ round trip then
            // discards any height.
            var geoPos = new MapOperator.Runtime.Geography.Coordinates.GeoCoordinate(new Longitude(lon), new Latitude(lat));
            return SpawnSquadAt(_map.Mapper.ToUnitySpace(MercatorGrid.LatLonToMeters(geoPos)).ToVector2XZ().ToVector3XZ(),
                4, vehicleType);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnGroupAtCursor([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, int size = 15, ResourceID weapon = ResourceID.None, float overridenViewRange = 0)
        {
            // The draft is resolved once, when the command runs. Every later click uses that same
            // draft.
            var groupDraft = GroupsConfig.GetDraftByName(type);
            CursorsManager.SelectCursor(
                new InstantiateObjectCursor(vector3 => SpawnGroupAt(vector3, groupDraft, size, weapon, overridenViewRange: overridenViewRange)));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnGroupsAtExpedition([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, int size, int count)
        {
            var groupDraft = GroupsConfig.GetDraftByName(type);

            for (int i = 0; i < count; i++)
            {
                // Each group is sent to a tile chosen at random. The integer form of Random.Range
                // excludes its upper bound, so any index from 0 to Count-1 can be chosen. An empty
                // tile list makes the index lookup fail.
                var tile = _expeditionGridController.AvailableExpeditionTiles[UnityEngine.Random.Range(0, _expeditionGridController.AvailableExpeditionTiles.Count)];

                var group = CreateVirtualGroup(groupDraft, size);
                // The group is first placed at the tile pivot, and then every character enters the
                // tile one by one.
                group.transform.position = tile.Pivot;

                foreach (var character in group.ICharacters)
                {
                    tile.Enter(character);
                }
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnHordeAt9404_12519_15()
        {
            var an_draft = GroupsConfig.GetDraftByName("inf_human");
            
            var group = CreateVirtualGroup(an_draft, 5);
            // Looks up a fixed tile key with the dictionary indexer, which throws
            // KeyNotFoundException if that tile is not in the grid.
            group.Movement.Teleport(_expeditionGridController.AllExpeditionTiles[new GoogleGeoTileCoordinate(9404, 12519, 15)].Pivot);
        }
        
        [GameCommand]
        public void SpawnVirtualGroupAtCursor([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, int size)
        {
            var groupDraft = GroupsConfig.GetDraftByName(type);
            // Creates a virtual group of the requested size at click time and teleports it to the
            // clicked point.
            CursorsManager.SelectCursor(
                new InstantiateObjectCursor(position => CreateVirtualGroup(groupDraft, size).Movement.Teleport(position)));
        }
        
        /// <summary>
        /// Shared by the expedition, swarm and cursor commands, so every virtual group goes through
        /// the controller's Create.
        /// </summary>
        private VirtualGroup CreateVirtualGroup(GroupDraft draft, int size)
        {
            return _virtualGroupsController.Create(draft, size);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnVehicleGroupAtCursor([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, VehicleType vehicleType, int size = 15, ResourceID weapon = ResourceID.None)
        {
            var groupDraft = GroupsConfig.GetDraftByName(type);
            // Same as SpawnGroupAtCursor, but it also passes a vehicle type so the builder assigns
            // a vehicle.
            CursorsManager.SelectCursor(
                new InstantiateObjectCursor(vector3 => SpawnGroupAt(vector3, groupDraft, size, weapon, vehicleType)));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnGroupInBuilding([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, int size = 15, float overridenViewRange = 0)
        {
            var draft = GroupsConfig.GetDraftByName(type);
            // Clamps the size to the range from 1 to the draft's MaxSize. With a MaxSize of 10, a
            // request of 15 becomes 10 and a request of 0 becomes 1.
            size = Mathf.Clamp(size, 1, GroupsConfig.GetDraftByName(type).MaxSize);
            
            CursorsManager.SelectCursor(new InvokeActionOnClickable<Building>(building =>
            {
                // The builder spawns the group in the clicked building with the clamped size and
                // the optional view range.
                _groupBuilder.SpawnGroupInBuilding(building, draft, size, overridenViewRange);
            }));
        }

        [UsedImplicitly]
        public static IEnumerable<string> GetGroupsTypes()
        {
            // Lists the names of drafts from every fraction except Immigrants. These names are
            // what GetDraftByName expects in the commands that use this as autocomplete.
            return GroupsConfig.GroupDrafts.Where(draft => draft.Fraction != Fraction.Immigrants).Select(t => t.name);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SetSoldierHp(float hp = 10000000)
        {
            // Raises the maximum HP of every character in every squad. The default is 10,000,000.
            var squads = _squadsController.Squads;

            foreach (var squad in squads)
            {
                foreach (var character in squad.Characters)
                {
                    character.Health.SetMaxHp(hp);
                }
            }
        }

        private void SpawnGroupAt(
            Vector3 position,
            GroupDraft groupDraft,
            int size, 
            ResourceID weapon,
            VehicleType vehicleType = VehicleType.None,
            float overridenViewRange = 0f)
        {
            // Clear drops state from earlier builds. The group is named after its draft's
            // fraction, armed with the given weapon, and built hidden, which is why ShowAllGroups
            // exists.
            var builder = _groupBuilder.Clear()
                .SetWeapon(weapon)
                .SetCharactersCountToCreate(size)
                .SetName(groupDraft.Fraction.ToString())
                .Hide();
            builder.SetPosition(position);
            // With VehicleType.None, the default, the builder is still asked to assign a vehicle,
            // but no vehicle type is named.
            builder.AssignVehicle(vehicleType);
            var group = builder.Build(groupDraft);
            
            // A value of zero or less leaves the draft's own view range in place. Only positive
            // values override it.
            if (overridenViewRange > 0)
            {
                group.ViewRangeOverride = overridenViewRange;
            }
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.All)]
        public void SetSpawnPointVisualizationState(bool state)
        {
            // A static flag, so it affects every group spawn point at once.
            GroupSpawnPoint.InGameVisualization = state;
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CreateWall([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetWallIds))] string id)
        {
            // The clicked position is ignored. The first click only opens the wall placement
            // cursor, and AdaptAllWalls runs as the callback once placement finishes.
            CursorsManager.SelectCursor(new InstantiateObjectCursor(_ =>
            {
                _wallsController.PrepareWallCursor(BuildingsDatas.Instance.GetPlaceableObjectDraftById(id), AdaptAllWalls);
            }));
        }

        /// <summary>
        /// Finishes every wall that is not done and has a build work. Walls without a BuildWork are
        /// skipped.
        /// </summary>
        private void AdaptAllWalls()
        {
            foreach (var wall in _wallsController.Walls)
            {
                if(wall.IsDone)
                    continue;
                if(wall.BuildWork == null)
                    continue;
                
                wall.BuildWork.BuildImmediately();
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CreateFarmland([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetFarmlandsIds))] string id)
        {
            // Farmland creation takes BuildAllFarms as its completion callback, so the new farms
            // are built at once.
            _farmlandsController.CreateFarmlands(BuildAllFarms, BuildingsDatas.Instance.GetPlaceableObjectDraftById(id));
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CreateGate([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGatesIds))] string id)
        {
            // Works in two stages like CreateWall. Its callback builds every gate that has a
            // BuildWork and does not check IsDone first.
            CursorsManager.SelectCursor(new InstantiateObjectCursor(_ =>
            {
                _gatesController.PrepareCursor(BuildingsDatas.Instance.GetPlaceableObjectDraftById(id), () =>
                {
                    foreach (var gate in _gatesController.Gates)
                    {
                        if(gate == null || gate.BuildWork == null)
                            continue;
                        
                        gate.BuildWork.BuildImmediately();
                    }
                });
            }));
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void CreateTower([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetTowersIds))] string id)
        {
            CursorsManager.SelectCursor(new InstantiateObjectCursor(_ =>
            {
                // Tower counterpart of CreateGate, with the same two-stage cursor and the same
                // instant-build callback.
                _towersController.PrepareTowerCursor(BuildingsDatas.Instance.GetPlaceableObjectDraftById(id), () =>
                {
                    foreach (var tower in _towersController.Towers)
                    {
                        if(tower == null || tower.BuildWork == null)
                            continue;
                        
                        tower.BuildWork.BuildImmediately();
                    }
                });
            }));
        }
        
        /// <summary>
        /// Calls BuildImmediately on every farmland, including farms that existed before the
        /// command ran.
        /// </summary>
        private void BuildAllFarms()
        {
            foreach (var farm in _farmlandsController.Farmlands)
            {
                farm.BuildImmediately();
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void AdaptBuilding([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetBuildingsIds))] string id)
        {
            CursorsManager.SelectCursor(new InvokeActionOnClickable<Building>( building =>
            {
                // Replaces the clicked building's adaptation with the chosen draft, using vertical
                // adaptation style.
                building.AdaptImmediately(BuildingsDatas.Instance.GetPlaceableObjectDraftById(id), AdaptationStyle.Vertical);
            }));
        }

        /// <summary>
        /// Iterator methods run lazily, so BuildingsDatas.Instance is read only when autocomplete
        /// enumerates the result. The id lists below follow the same pattern, each for one
        /// PlaceableObjectType.
        /// </summary>
        public static IEnumerable<string> GetFarmlandsIds()
        {
            foreach (var building in BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.Farm))
            {
                yield return building.Id;
            }
        }
        
        [UsedImplicitly]
        public static IEnumerable<string> GetBuildingsIds()
        {
            foreach (var building in BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.AdoptBuilding))
            {
                yield return building.Id;
            }
        }
        
        [UsedImplicitly]
        public static IEnumerable<string> GetWallIds()
        {
            foreach (var building in BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.Wall))
            {
                yield return building.Id;
            }
        }
        
        [UsedImplicitly]
        public static IEnumerable<string> GetGatesIds()
        {
            foreach (var gate in BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.Gate))
            {
                yield return gate.Id;
            }
        }
        
        [UsedImplicitly]
        public static IEnumerable<string> GetTowersIds()
        {
            foreach (var gate in BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.Tower))
            {
                yield return gate.Id;
            }
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnVehicle(VehicleType vehicleType)
        {
            CursorsManager.SelectCursor(new InstantiateObjectCursor(position =>
            {
                // Each vehicle takes a fresh id from IdProvider and spawns with no rotation. It is
                // then initialised as an abandoned vehicle.
                var vehicle = _vehicleFactory.Create(_idProvider.GetNextId(), vehicleType, position, Quaternion.identity);
                _vehiclesController.InitAbandonedVehicle(vehicle);
            }));
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void ShowVehicles()
        {
            _vehiclesController.ShowAllVehicles();
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void KillWorker()
        {
            // Only the first worker in the list is hit, with 100000 damage and the Enemy reason.
            // Nothing happens when the list is empty.
            if (_workersController.Workers.Count > 0)
            {
                _workersController.Workers[0].SubtractHp(100000, SubtractionHpReason.Enemy);
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void KillAllWorkersExcept(int exceptAmount = 0)
        {
            if (_workersController.Workers.Count > exceptAmount)
            {
                // Runs once for each index from Count-1 down to exceptAmount. With 10 workers and
                // exceptAmount 3, it runs seven times, and each pass targets the worker at index
                // 0.
                for (int i = _workersController.Workers.Count - 1; i > -1 + exceptAmount; i--)
                {
                    _workersController.Workers[0].SubtractHp(100000, SubtractionHpReason.Enemy);
                }
            }
        }

        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void MakeBabies(int count, bool newborn)
        {
            _citizensController.MakeBabies(count, newborn);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void StartWeatherFog(bool startEnd)
        {
            // Only the first WeatherFog found is used. If none exists, an error is logged instead.
            var weatherFog = Object.FindObjectOfType<WeatherFog>();
            if (weatherFog != null)
            {
                if(startEnd)
                    weatherFog.StarFog();
                else
                    weatherFog.StopFog();
            }
            else
            {
                Debug.LogError("weatherFog == null");
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SwitchFogOfWar(bool state)
        {
            // Turning the fog off searches for objects tagged "FogOfWar" and caches them. Turning
            // it on only reuses that cache, so it does nothing until the fog has been turned off
            // once. A second call with false replaces the cache with whatever is still active.
            if (!state)
            {
                _inactiveFoWObjects = GameObject.FindGameObjectsWithTag("FogOfWar");
            }
            
            if (_inactiveFoWObjects == null)
                return;
            
            foreach (var fogObject in _inactiveFoWObjects)
            {
                fogObject.SetActive(state);
            }
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("AddResourceToHq")]
        public void AddResourcesToHq(ResourceID resourceID, float quantity)
        {
            // Writes directly to the static main headquarters' container. The event-facing name
            // "AddResourceToHq" differs from the method name.
            BuildingsController.MainHeadquarter.ResourcesContainer.AddResource(resourceID, quantity);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("RemoveResourceFromHq")]
        public void RemoveResourcesFromHq(ResourceID resourceID, float quantity)
        {
            BuildingsController.MainHeadquarter.ResourcesContainer.RemoveResource(resourceID, quantity);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void DiscardResourcesFromHq(ResourceID resourceID, float quantity)
        {
            // Console alias that goes through RemoveResourcesFromHq.
            RemoveResourcesFromHq(resourceID, quantity);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("UnlockContent")]
        public void UnlockContent([Autocomplete(typeof(ContentConfig), nameof(ContentConfig.GetAllContentIds))] string contentId)
        {
            // Unlocking goes through the content state held in the current save data.
            SaveHandler.SaveData.ContentStateController.UnlockContentById(contentId);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("AddWorkersToHq")]
        public void AddWorkersToHq(int count = 1)
        {
            // Forwards the count to the events controller's civilian spawn. The default is one
            // worker.
            _eventsSystemController.AddCiviliansToHq(count);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("StartAction")]
        public void StartAction([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetActionsIds))] string id)
        {
            // The action, mission and event commands below all forward an id to the events
            // controller, and their autocomplete lists come from serialized event files.
            _eventsSystemController.StartAction(id);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("StartMission")]
        public void StartMission([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetMissionsIds))] string id)
        {
            _eventsSystemController.StartMission(id);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("StartEvent")]
        public void StartEvent([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetEventsIds))] string id)
        {
            _eventsSystemController.StartEventId(id);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("AddEventToPool")]
        public void AddEventToPool([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetEventsIds))] string id)
        {
            _eventsSystemController.LoadAndAddToEventPool(id);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("EndMission")]
        public void EndMission([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetMissionsIds))] string id, MissionResult result)
        {
            _eventsSystemController.EndMission(id, result);
        }
        
        /// <summary>
        /// Autocomplete source built from file names under the mission path.
        /// </summary>
        public static IEnumerable<string> GetMissionsIds()
        {
            return EventsSystemSerializer.GetFileNamesOfPath(EventsSystemSerializer.MissionPath);
        }
        
        public static IEnumerable<string> GetEventsIds()
        {
            // Event names come from the serializer's own listing rather than from a directory
            // scan.
            return EventsSystemSerializer.GetEventNames();
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("UnlockResearchType")]
        private void UnlockResearchType(ResearchTypeID researchTypeID)
        {
            // These research commands are private but still carry GameCommand.
            _researchController.UnlockResearchType(researchTypeID);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        private void AddScientificMaterials(float amount)
        {
            _researchController.AddScientificMaterials(amount);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        private void AddResearchProgressPoints(float amount)
        {
            _researchController.AddTechnologyResearchProgress(amount);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("AddMoodModifier")]
        public void AddMoodModifier(string modifierId)
        {
            // AddModifier returns false when no modifier has the given id, and that case is
            // logged.
            if(!_moodController.AddModifier(modifierId))
                Debug.Log($"Modifier {modifierId} not found!");
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("RemoveMoodModifier")]
        public void RemoveMoodModifier(string modifierId)
        {
            _moodController.RemoveModifier(modifierId);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        private void AddWeatherForecastPoints(float amount)
        {
            _weatherController.AddForecastProgress(amount);
        }

        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("SpawnImmigrants")]
        public void SpawnImmigrants(int count = 0)
        {
            // The count is passed through as given, including the default of 0.
            _immigrantsSpawner.SpawnImmigrants(count);
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SpawnImmigrantsAccept()
        {
            // Spawns the immigrants that were accepted through the immigrants controller.
            _immigrantsController.SpawnImmigrantsAccepted();
        }
        
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        [EventMethod("StartTransmission")]
        public void StartTransmission([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetTransmissionsIds))] string id)
        {
            // Starts the transmission coroutine by id.
            _transmissionManager.StartTransmissionCoroutine(id);
        }
        
        [UsedImplicitly]
        public static IEnumerable<string> GetTransmissionsIds()
        {
            // Returns folder names first, then xml file names without their extension. For path
            // "T" and file "T/intro.xml", removing four characters gives "T/intro", and removing
            // path length + 1 characters then gives "intro".
            string path = TransmissionManager.TransmissionsFolder;
            
            var configNames = Directory.EnumerateDirectories(path);

            foreach (var config in configNames)
            {
                yield return config.Remove(0, path.Length + 1); //+1 is a '/'
            }
            
            var configNames2 = Directory.EnumerateFiles(path, "*.xml");
            
            foreach (var config in configNames2)
            {
                string config1 = config.Remove(config.Length - 4, 4);
                yield return config1.Remove(0, path.Length + 1); //+1 is a '/'
            }
        }
        
        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Development)]
        [EventMethod("UnlockAchievement")]
        public void UnlockAchievement([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetAchievementsIds))] string achId)
        {
            // Achievement commands are unlocked but available only in Development.
            _achievementsManager.UnlockAchievement(achId);
        }

        public static IEnumerable<string> GetAchievementsIds()
        {
            return AchievementsManager.GetAchievementsIds();
        }
        
        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Development)]
        [EventMethod("ResetAchievement")]
        public void ResetAchievement([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetAchievementsIds))] string achId)
        {
            _achievementsManager.ResetAchievement(achId);
        }

        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Development)]
        [EventMethod("CheckAchievementProgress")]
        public void CheckAchievementProgress([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetAchievementsIds))] string achId)
        {
            _achievementsManager.LogAchievementProgress(achId);
        }

        [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Development)]
        [EventMethod("CheckAchievementsProgress")]
        public void CheckAchievementsProgress()
        {
            _achievementsManager.LogAchievementsProgress();
        }
        
        [EventMethod("HasGroupResource")]
        public bool HasGroupResource(Group group, ResourceID resourceID, float quantity)
        {
            // Event check that the group's own container holds at least the given quantity of the
            // resource.
            return group.ResourcesContainer.HasEnoughResource(resourceID, quantity);
        }
        
        [EventMethod("IsGroupInBuilding")]
        public bool IsGroupInBuilding(Group group, Building building)
        {
            return group.IsInsideEnterable(building);
        }
        
        [EventMethod("HasSquadInBuildingResource")]
        public bool HasSquadInBuildingResource(Building building, ResourceID resourceID, float quantity)
        {
            // Only active groups of the Immigrants fraction inside the building are checked. The
            // method returns true at the first one that has enough of the resource.
            foreach (Group group in building.GroupsInside)
            {
                if(group.Fraction != Fraction.Immigrants)
                    continue;
                if(group.StateMachine.CurrentState is InactiveState)
                    continue;

                if (group.ResourcesContainer.HasEnoughResource(resourceID, quantity))
                {
                    return true;
                }
            }
            
            return false;
        }
        
        [EventMethod("HasSquadInBuildingEnoughRangeWeapons")]
        public bool HasSquadInBuildingEnoughRangeWeapons(Building building, int quantity, ConditionsType.MathSign mathSign)
        {
            // Each character whose weapon is not melee counts one, and each crate of a weapon
            // resource in the group's container counts one. For example, two ranged characters and
            // four rifle crates give 6.
            var numberWeapons = 0;
            var numberGroups = 0;
            foreach (Group group in building.GroupsInside)
            {
                if(group.Fraction != Fraction.Immigrants)
                    continue;
                if(group.StateMachine.CurrentState is InactiveState)
                    continue;

                numberGroups++;

                foreach (var character in group.Characters)
                {
                    if (!character.ItemsContainer.WeaponHandler.Weapon.IsMeleeWeapon())
                    {
                        numberWeapons++;
                    }
                }

                foreach (var resource in group.ResourcesContainer.Resources)
                {
                    if (resource.Key.IsWeapon(true))
                    {
                        numberWeapons += group.ResourcesContainer.GetCratesCount(resource.Key);
                    }
                }
            }
            
            // With no qualifying group inside, the result is false whatever the sign.
            if(numberGroups == 0)
                return false;

            // Each case compares the weapon count with quantity. For example, with Higher and a
            // quantity of 5, the result is true only when the count is 6 or more.
            switch (mathSign)
            {
                case ConditionsType.MathSign.Equal:
                    if (numberWeapons == quantity)
                        return true;
                    break;
                case ConditionsType.MathSign.Higher:
                    if(quantity < numberWeapons)
                        return true;
                    break;
                case ConditionsType.MathSign.Lower:
                    if(quantity > numberWeapons)
                        return true;
                    break;
                case ConditionsType.MathSign.HigherOrEqual:
                    if(quantity <= numberWeapons)
                        return true;
                    break;
                case ConditionsType.MathSign.LowerOrEqual:
                    if(quantity >= numberWeapons)
                        return true;
                    break;
                default:
                    // Any MathSign value not listed above throws.
                    throw new System.ArgumentOutOfRangeException(nameof(mathSign), mathSign, null);
            }

            return false;
        }

        [EventMethod("HasAnyGroupResource")]
        public bool HasAnyGroupResource(IEnumerable<Group> groups, ResourceID resourceID, float quantity)
        {
            // True as soon as any group has enough of the resource. An empty sequence gives false.
            foreach (var group in groups)
            {
                if (group.ResourcesContainer.HasEnoughResource(resourceID, quantity))
                {
                    return true;
                }
            }

            return false;
        }

        [EventMethod("AssignMissionToMarker")]
        [GameCommand]
        public void AssignMissionToMarker(EventMarker marker, [Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetMissionsIds))] string missionId)
        {
            // Stores the mission id on the marker, then fires a signal so the mission panel
            // refreshes for that id.
            marker.SetMissionId(missionId);
            _signalBus.Fire(new RefreshMissionPanelSignal(missionId));
        }

        [EventMethod("TeleportGroupToBuilding")]
        public void TeleportGroupToBuilding(Group group, Building building)
        {
            group.Movement.Teleport(building);
        }

        [EventMethod("IsHour")]
        public bool IsHour(float hour, ConditionsType.MathSign mathSign)
        {
            // The shared comparison takes the expected value, the sign and then the live hour.
            // IsDay and the worker and stockroom checks follow the same order.
            return EventDraft.CheckNumericValue(hour, mathSign, TimeController.Hour);
        }

        [EventMethod("IsDay")]
        public bool IsDay(int day, ConditionsType.MathSign mathSign)
        {
            return EventDraft.CheckNumericValue(day, mathSign, TimeController.Day);
        }

        [EventMethod("IsResearchFinished")]
        public bool IsResearchFinished(ResearchID researchID)
        {
            return _researchController.IsResearchCompleted(researchID);
        }

        [EventMethod("PlayingOnRecommendedMap")]
        public bool PlayingOnRecommendedMap()
        {
            // Asks the game config whether the save's starting tile is on the recommended list.
            var startingTile = Configs.GetConfig<Game.GameConfig>().defaultConfigurationData.IsExistsOnRecommendedTileList(SaveHandler.SaveData.TileCoordinates);

            // True only when the tile is recommended and its HQ building id resolves to an
            // existing building.
            return startingTile != null && _buildingsController.GetBuildingById(startingTile.BuildingIdForHq) != null;
        }

        [EventMethod("CheckPercentOfAvailableWorkers")]
        public bool CheckPercentOfAvailableWorkers(float percent, ConditionsType.MathSign mathSign)
        {
            return EventDraft.CheckNumericValue(percent, mathSign, WorkersController.PercentOfAvailableWorkers);
        }

        [EventMethod("CheckAvailableWorkersCount")]
        public bool CheckAvailableWorkersCount(int count, ConditionsType.MathSign mathSign)
        {
            return EventDraft.CheckNumericValue(count, mathSign, WorkController.AvailableWorkersCount);
        }

        [EventMethod("HasResourceInStockrooms")]
        public bool HasResourceInStockrooms(ResourceID resourceID, float value, ConditionsType.MathSign mathSign)
        {
            return EventDraft.CheckNumericValue(value, mathSign, _stockroomsController.GetResourceQuantity(resourceID));
        }

        [EventMethod("IsSunInPosition")]
        public bool IsSunInPosition(ConditionsType.SunPosition sunPosition, float hourInterval)
        {
            // Each case is true while the current hour is before the reference hour plus the
            // interval. With sunrise at 6 and an interval of 1, any hour below 7 passes, including
            // earlier night hours.
            switch (sunPosition)
            {
                case ConditionsType.SunPosition.Sunrise:
                    return TimeController.Hour < TimeController.SunriseHour + hourInterval;
                case ConditionsType.SunPosition.Sunset:
                    return TimeController.Hour < TimeController.SunsetHour + hourInterval;
                case ConditionsType.SunPosition.HighestSunPositionHour:
                    return TimeController.Hour < TimeController.HighestSunPositionHour + hourInterval;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(sunPosition), sunPosition, null);
            }
        }

        [EventMethod("IsMissionComplete")]
        public bool IsMissionComplete([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetMissionsIds))] string missionID)
        {
            return _eventsSystemController.IsMissionComplete(missionID);
        }

        /// <summary>
        /// Event data refers to this method by the attribute string "DoseActionHappen", so that
        /// string has to stay as it is even though the method name differs.
        /// </summary>
        [EventMethod("DoseActionHappen")]
        public bool DoesActionHappen([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetActionsIds))] string actionID)
        {
            // Negates the save data's did-not-happen lookup.
            return !SaveHandler.SaveData.IsActionDidNotHappen(actionID);
        }

        [EventMethod("IsInBuildType")]
        public bool IsInBuildType(AppStage appState)
        {
            // Only AppStage.GamePlay gives true.
            if (appState == AppStage.GamePlay)
                return true;

            return false;
        }

        [EventMethod("IsContentUnlocked")]
        public bool IsContentUnlocked([Autocomplete(typeof(ContentConfig), nameof(ContentConfig.GetAllContentIds))] string id)
        {
            return SaveHandler.SaveData.ContentStateController.IsContentUnlocked(id);
        }

        [EventMethod("IsDayTime")]
        public bool IsDayTime()
        {
            return !TimeController.IsNight();
        }

        [EventMethod("IsNightTime")]
        public bool IsNightTime()
        {
            return TimeController.IsNight();
        }
        
        /// <summary>
        /// The attribute also names a companion that the events system can call with raw string
        /// parameters.
        /// </summary>
        [EventMethod("IsNumberOfObjectsInDistance", typeof(GameConsoleCommandHandler), nameof(IsNumberOfObjectsInDistanceOptimized))]
        public static bool IsNumberOfObjectsInDistance(List<ISearchableObject> from, List<ISearchableObject> objects, float distance, int number)
        {
            // When there are fewer candidate objects than required, no single source can reach the
            // number, so the method returns early.
            if(objects.Count < number)
                return false;

            // Counts are kept per source object rather than summed across sources. With a required
            // number of 3 and two sources each near 2 objects, the result is false.
            for (int i = 0; i < from.Count; i++)
            {
                var t = from[i];
                int numberCurrent = 0;

                for (int j = 0; j < objects.Count; j++)
                {
                    if (Vector3.Distance(objects[j].Position, t.Position) <= distance)
                    {
                        numberCurrent++;
                        if(numberCurrent >= number)
                            return true;
                    }
                }
            }


            return false;
        }

        private static void IsNumberOfObjectsInDistanceOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // Parameters map by position. The distance is parsed with the invariant culture so
            // "2.5" parses under any locale.
            result.Value = IsNumberOfObjectsInDistance(parameters[0].SearchableObjects, parameters[1].SearchableObjects, float.Parse(parameters[2].Value, CultureInfo.InvariantCulture), int.Parse(parameters[3].Value));
        }
        
        [EventMethod("AreAllObjectsInDistance")]
        public static bool AreObjectsInDistance(ISearchableObject from, IEnumerable<ISearchableObject> objects, float distance)
        {
            // The flag makes an empty sequence give false. The result is true only when at least
            // one object exists and all are within the distance.
            var empty = true;
            foreach (var o in objects)
            {
                empty = false;
                if (Vector3.Distance(o.Position, from.Position) > distance)
                {
                    return false;
                }
            }

            if (empty)
                return false;

            return true;
        }
        
        [EventMethod("AreObjectsOutOfDistance")]
        public static bool AreObjectsOutOfDistance(ISearchableObject from, IEnumerable<ISearchableObject> objects, float distance)
        {
            // An empty sequence gives true here. The test uses a strict less-than, so an object
            // exactly at the distance counts as out of distance.
            foreach (var o in objects)
            {
                if (Vector3.Distance(o.Position, from.Position) < distance)
                {
                    return false;
                }
            }

            return true;
        }

        [EventMethod("AreAnyObjectsInDistance", typeof(GameConsoleCommandHandler), nameof(AreAnyObjectsInDistanceOptimized))]
        public static bool AreAnyObjectsInDistance(List<ISearchableObject> from, List<ISearchableObject> to, float distance)
        {
            // True for the first pair within the distance, inclusive. With empty lists nothing is
            // compared and the result is false.
            for (int i = 0; i < from.Count; i++)
            {
                ISearchableObject f = from[i];
                for (int j = 0; j < to.Count; j++)
                {
                    ISearchableObject t = to[j];
                    if ((f.Position - t.Position).magnitude <= distance)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static void AreAnyObjectsInDistanceOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = AreAnyObjectsInDistance(parameters[0].SearchableObjects, parameters[1].SearchableObjects, float.Parse(parameters[2].Value, CultureInfo.InvariantCulture));
        }
        
        [EventMethod("CenterAtImmigrants")]
        public bool CenterAtImmigrants()
        {
            // Finds the first Immigrants group carrying the current immigrants id, centers the
            // camera on it, and reports whether such a group was found.
            foreach (var group in _groupsController.Groups)
            {
                if(group.Fraction != Fraction.Immigrants)
                    continue;
                if (!group.HasId(_immigrantsController.CurrentImmigrantsId))
                    continue;
                
                GameCamera.Active.CenterOnObjectWithCamZoom(group.Position);
                
                return true;
            }

            return false;
        }
        
        [EventMethod("CenterCameraOnObject")]
        public void CenterCameraOnObject(ISearchableObject obj)
        {
            // A null object leaves the camera unchanged.
            if(obj == null)
                return;
            
            GameCamera.Active.CenterOnObjectWithCamZoom(obj.Position);
        }
        
        [EventMethod("AcceptImmigrant")]
        public void AcceptImmigrant(Group group)
        {
            _immigrantsController.AcceptSpecificImmigrants(group);
        }
        
        [EventMethod("DeclineImmigrant")]
        public void DeclineImmigrant(Group group)
        {
            _immigrantsController.DeclineSpecificImmigrant(group);
        }
        
        [EventMethod("ChangeCanLeaveVehicle")]
        [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.Full | CommandAvailability.Alpha)]
        public void ChangeCanLeaveVehicle(Group group, bool canLeaveVehicle)
        {
            // Groups without a vehicle handler are left unchanged.
            if (group.VehicleHandler != null)
            {
                group.VehicleHandler.CanLeaveVehicle = canLeaveVehicle;
            }
        }
        
        [EventMethod("ScavengeBuilding")]
        public void ScavengeBuilding(Building building, bool generateResources)
        {
            // Event version of scavenging that lets the caller choose whether resources are
            // generated.
            building.InitializeAndEndScavengeWork(generateResources);
        }
        
        [EventMethod("IsAnyBuildingDeconstructed")]
        public bool IsAnyBuildingDeconstructed()
        {
            // True once at least one building has been deconstructed.
            return _buildingsController.DeconstructedBuildingsCount > 0;
        }
        
        [EventMethod("SpawnSwarm"), GameCommand(CommandAvailability = CommandAvailability.Development | CommandAvailability.Full)]
        public void SpawnSwarm()
        {
            _swarmSpawner.SpawnSwarm();
        }
        
        [GameCommand]
        public void SpawnSwarmAtEdge(int groupSize, int groupCount)
        {
            // Builds a swarm of groupCount virtual groups of groupSize characters each. The swarm
            // is placed on a random edge coordinate of the expedition grid.
            var draft = GroupsConfig.GetDraftByName("inf_human");
            var swarm = _swarmSpawner.CreateSwarm(_idProvider.GetNextId());

            for (int j = 0; j < groupCount; j++)
            {
                swarm.Add(CreateVirtualGroup(draft, groupSize));                                      
            }
            
            var position = ExpeditionGrid.TileCoordToWorldPosition(ExpeditionGrid.RandomEdgeCoordinate());
            swarm.transform.position = position;
        }
        
        [GameCommand]
        public void SpawnSwarmCloseToZone(int groupSize, int groupCount)
        {
            var draft = GroupsConfig.GetDraftByName("inf_human");
            var swarm = _swarmSpawner.CreateSwarm(_idProvider.GetNextId());

            for (int j = 0; j < groupCount; j++)
            {
                swarm.Add(CreateVirtualGroup(draft, groupSize));                                      
            }

            // Places the swarm on a random point on the edge of the map bounds, after the bounds
            // have been grown by half of one expedition tile's world size.
            var position = Sirenix.Utilities.RectExtensions.Expand(Map.RawBound, ExpeditionGrid.TileWorldSize * 0.5f).RandomOnEdge().ToVector3XZ();

            swarm.transform.position = position;
        }
        
        [GameCommand(CommandAvailability = CommandAvailability.Development | CommandAvailability.Full)]
        public void SpawnSwarmAtCursor(int groupSize, int groupCount)
        {
            var draft = GroupsConfig.GetDraftByName("inf_human");
            CursorsManager.SelectCursor(new InstantiateObjectCursor(obj =>
            {
                // Here the swarm and its groups are created at click time, so each click makes a
                // new swarm.
                var swarm = _swarmSpawner.CreateSwarm(_idProvider.GetNextId());

                for (int j = 0; j < groupCount; j++)
                {
                    swarm.Add(CreateVirtualGroup(draft, groupSize));                                      
                }
                                               
                swarm.transform.position = obj;
            }));
        }

        [GameCommand]
        public void TestAggroPoints(int citizens, int buildings, int defenceStructures)
        {
            // Builds the input from the three console counts as citizens, buildings and walls.
            _swarmSpawner.GetAgroPointsModifer(new(){CitizensCount = citizens, BuildingCount = buildings, WallCount = defenceStructures});
        }
        
        [GameCommand]
        public void PrintAggroPoints()
        {
            // Logs the swarm spawner's current aggro points.
            Debug.Log(_swarmSpawner.GetAggroPoints());
        }
        
        [EventMethod("TransferResources")]
        public void TransferResources(IEnumerable<ISearchableObject> fromObj, IEnumerable<ISearchableObject> toObj, TransferData transferData)
        {             
            // maxAmount is one budget shared by every giver and receiver pair. It is passed by ref
            // to each transfer, and the loops stop once it reaches zero.
            int maxAmount = transferData.MaxAmount;
            foreach (var from in fromObj)
            {
                foreach (var to in toObj)
                {
                    if(maxAmount == 0)
                        return;
                    
                    // Pairs where either side does not hold resources are skipped.
                    if(from is not IResourcesHolder giver || to is not IResourcesHolder receiver)
                        continue;
                    
                    if(giver is Group squad)
                    {
                        // A giving group uses its own transfer logic.
                        squad.TransferResources(receiver, transferData.ResourceToTransfer, ref maxAmount);
                    }
                    else
                    {
                        // When the receiver is a group with a vehicle, its trunk draws from the
                        // giver first. The group's own container then draws from the same giver
                        // with the remaining budget.
                        if (receiver is Group receiverGroup && receiverGroup.VehicleHandler.HaveVehicle())
                        {
                            receiverGroup.VehicleHandler.Vehicle.Trunk.AddFromContainer(giver.ResourcesContainer, transferData.ResourceToTransfer, ref maxAmount);
                        }
                        
                        receiver.ResourcesContainer.AddFromContainer(giver.ResourcesContainer, transferData.ResourceToTransfer, ref maxAmount);
                    }
                }               
            }

        }
        
        [EventMethod("ChangeAffiliation")]
        public void ChangeAffiliation(IEnumerable<Group> objects, Fraction fraction, Affiliation affiliation)
        {
            // Every group in the sequence gets the same fraction and affiliation.
            foreach (var group in objects)
            {
                group.ChangeAffiliation(fraction, affiliation);
            }
        }
        
        [EventMethod("AreGroupsInZone", typeof(GameConsoleCommandHandler),nameof(AreGroupsInZoneOptimized)) ]
        public bool AreGroupsInZone(List<ISearchableObject> groups, float distance)
        {
            // An empty list gives false. Otherwise every element must be a Group, because the cast
            // fails on anything else, and every group must be in the zone.
            if(groups.Count == 0)
                return false;

            for (int i = 0; i < groups.Count; i++)
            {
               if (!((Group)groups[i]).IsInZone(distance))
                   return false;
            }

            return true;
        }
        
        private void AreGroupsInZoneOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // The distance is parsed with the invariant culture before the check.
            result.Value = AreGroupsInZone(parameters[0].SearchableObjects, float.Parse(parameters[1].Value, CultureInfo.InvariantCulture));
        }

        [GameCommand]
        public void IsExpeditionTileInRange(Vector2 tile, Vector2 range)
        {
            
            // The float components are truncated to int, so 2.9 becomes 2. The tile-in-range
            // result is logged.
            UnityEngine.Debug.Log(_expeditionTileSeeker.IsTileInRange((int)tile.x, (int)tile.y, new Vector2Int((int)range.x, (int)range.y)));
        }

        [GameCommand]
        public void IsBuildingWithOsmIdExists(string osmId)
        {
            var building = _buildingsController.GetBuildingById(osmId);

            // Unity's bool conversion is false for a missing or destroyed building, so nothing is
            // logged then. Passing the building as context lets the log entry select it.
            if (building)
            {
                Debug.Log("Exists", building);
            }
        }
        
        [GameCommand]
        public void IsBuildingWithIDExists(string id)
        {
            // The search includes inactive buildings. long.Parse throws on an id that is not
            // numeric.
            var buildings = Object.FindObjectsOfType<Building>(true);
            var longID = long.Parse(id);

            foreach (var building in buildings)
            {
                if (building.ID == longID)
                {
                    Debug.Log("Exists", building);
                    return;
                }
            }
        }

        [GameCommand(Unlocked = false)]
        [EventMethod("HasAdaptedType")]
        public bool HasAdaptedType([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetBuildingsIds))] string id)
        {
            // Searches adapted buildings from the end for one whose draft id matches. An index
            // above -1 means a match was found.
            var idx = -1;

            for (var i = _buildingsController.AdaptedBuildings.Count - 1; i >= 0; i--)
            {
                if (_buildingsController.AdaptedBuildings[i].Draft.Id == id)
                {
                    idx = i;
                    break;
                }
            }

            return idx > -1;
        }
        
        [EventMethod("CheckMood", typeof(GameConsoleCommandHandler), nameof(CheckMoodOptimized))]
        public bool CheckMood(float expectedValue, ConditionsType.MathSign mathSign)
        {
            return EventDraft.CheckNumericValue(expectedValue, mathSign, MoodController.CurrentMood);
        }

        private void CheckMoodOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // The companion parses the expected value with the invariant culture and converts the
            // sign text with ToMathSign.
            result.Value = CheckMood(float.Parse(parameters[0].Value, CultureInfo.InvariantCulture), parameters[1].Value.ToMathSign());
        }
        
        [EventMethod("MoveToZone")]
        public void MoveToZone(List<Group> groups, float distance, bool priorityOverTargetSelector)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                // Each group gets its own order object, carrying the same distance and priority
                // flag.
                var order = new MoveToZoneOrder(distance, false);
                order.PriorityOverTargetSelector = priorityOverTargetSelector;
                groups[i].OrdersHandlers.GiveOrder(order);
            }
        }
        
        [EventMethod("SetHealInZoneValue", typeof(GameConsoleCommandHandler),nameof(SetHealInZoneValueOptimized))]
        public void SetHealInZoneValue(List<ISearchableObject> groups, bool value)
        {
            // Every element must be a Group, because the cast fails otherwise.
            for (int i = 0; i < groups.Count; i++)
            {
                ((Group)groups[i]).HealInBuildings = value;
            }
        }

        private void SetHealInZoneValueOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // The companion sets the result to true before applying the value.
            result.Value = true;
            SetHealInZoneValue(parameters[0].SearchableObjects, bool.Parse(parameters[1].Value));
        }
        
        [EventMethod("IsCollectionEmpty", typeof(GameConsoleCommandHandler),nameof(IsEmptyOptimized))]
        public bool IsCollectionEmpty(List<ISearchableObject> objects)
        {
            // True for a null list as well as an empty one.
            return objects.IsNullOrEmpty();
        }
        
        private void IsEmptyOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = IsCollectionEmpty(parameters[0].SearchableObjects);
        }
        
        [EventMethod("CollectionInRange", typeof(GameConsoleCommandHandler),nameof(CollectionInRangeOptimized))]
        public bool CollectionInRange(List<ISearchableObject> objects, int min, int max)
        {
            // A null list gives false. Both bounds are inclusive, so min 2 and max 4 accept a
            // count of 4.
            if(objects == null)
                return false;
            
            return objects.Count >= min && objects.Count <= max;
        }
        
        private void CollectionInRangeOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = CollectionInRange(parameters[0].SearchableObjects, int.Parse(parameters[1].Value), int.Parse(parameters[2].Value));
        }
        
        [EventMethod("SubtractHealth", typeof(GameConsoleCommandHandler),nameof(SubtractHealthOptimized))]
        public void SubtractHealth(List<ISearchableObject> objects, int min, int max)
        {
            for (var index = 0; index < objects.Count; index++)
            {
                var obj = objects[index];
                // Objects that are not groups are skipped.
                if(obj is not IGroup group)
                    continue;

                for (var j = 0; j < group.ICharacters.Count; j++)
                {
                    // Each character gets its own roll. The integer Random.Range excludes max, so
                    // min 5 and max 10 subtract between 5 and 9.
                    group.ICharacters[j].SubtractHp(Random.Range(min, max), SubtractionHpReason.None);
                }
            }
        }
        
        private void SubtractHealthOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            SubtractHealth(parameters[0].SearchableObjects, int.Parse(parameters[1].Value), int.Parse(parameters[2].Value));
        }
        
        [GameCommand]
        public void TestConvertToWorker(string helpingId)
        {
            // Uses the first group whose ids include helpingId. If none matches, nothing is
            // converted.
            Group helper = null;
            foreach (var group in _groupsController.Groups)
            {
                if (group.HasId(helpingId))
                {
                    helper = group;
                    break;
                }
            }

            if (helper != null)
            {
                ConvertGroupsToWorkers(new() { helper });
            }
        }
        
        [EventMethod("ConvertGroupsToWorkers", typeof(GameConsoleCommandHandler), nameof(ConvertGroupsToWorkersOptimized)) ]
        public void ConvertGroupsToWorkers(List<ISearchableObject> groups)
        {
            // Groups and characters are walked from the end. If conversion removes a character
            // from its group, this order keeps the remaining lower indices valid.
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                var group = (Group)groups[i];
                for (int j = group.Characters.Count - 1; j >= 0; j--)
                {
                    var character = group.Characters[j];
                    _charactersConverter.ConvertToWorker(character);
                }
            }
        }
        
        private void ConvertGroupsToWorkersOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            ConvertGroupsToWorkers(parameters[0].SearchableObjects);
        }

        [GameCommand]
        [EventMethod("ConvertWorkersToGroup", typeof(GameConsoleCommandHandler), nameof(ConvertWorkersToGroupOptimized))]
        public void ConvertWorkersToGroup([Autocomplete(typeof(GameConsoleCommandHandler), nameof(GetGroupsTypes))] string type, int amount, string helpingId = null)
        {
            // Takes available workers first, up to amount, then tops up from all workers and
            // unassigns their work. For example, amount 5 with 3 available takes those 3 and then
            // 2 more.
            var groupDraft = GroupsConfig.GetDraftByName(type);
            
            List<Character> workers = new();
            var wCount = _workController.AvailableWorkers.Count;
            
            // When amount exceeds the available count, this branch takes every available worker.
            // The other branch stops after amount workers.
            if (amount - wCount > 0 )
            {
                int u = 0;
                foreach (var worker in _workController.AvailableWorkers)
                {
                    workers.Add(worker);
                    u++;
                    if (u >= wCount)
                        break;
                }
            }
            else
            {
                int u = 0;
                foreach (var worker in _workController.AvailableWorkers)
                {
                    workers.Add(worker);
                    u++;
                    if (u >= amount)
                        break;
                }
            }

            // Workers already chosen are skipped. Each extra worker is taken off its job with
            // UnassignWork(true) before joining.
            if (workers.Count != amount)
            {
                var leftAmount = amount - workers.Count;
                for (int i = 0; i < _workersController.Workers.Count && leftAmount > 0; i++)
                {
                    var worker = _workersController.Workers[i];
                    if (workers.Contains(worker))
                        continue;
                    worker.WorkModule.UnassignWork(true);
                    workers.Add(worker);
                    leftAmount--;
                }
            }

            // With no worker found, an error is logged and no group is built.
            if (workers.Count == 0)
            {
                Debug.LogError("Converting workers to group failed");
                return;
            }

            // The group forms at the first chosen worker's position after every worker's character
            // has been converted to the draft's character.
            var position = workers[0].Position;
            foreach (var worker in workers)
            {
                _charactersConverter.ConvertTo(worker, groupDraft.CharacterDraft);
            }

            var group = _groupBuilder
                .Clear()
                .SetCharactersToUse(workers)
                .SetPosition(position)
                .Build(groupDraft);

            // helpingId is optional, and when given it is added to the new group's HelpingIds.
            if (helpingId != null)
                group.HelpingIds.Add(helpingId);
        }
        
        private void ConvertWorkersToGroupOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // Reads three positional parameters, with the third used as helpingId.
            ConvertWorkersToGroup(parameters[0].Value, int.Parse(parameters[1].Value), parameters[2].Value);
        }

        [GameCommand(CommandAvailability = CommandAvailability.Development | CommandAvailability.Full)]
        public void ShowTilesStats(bool value)
        {
            _expeditionTilesInteraction.SetTilesDebug(value);
        }

        [GameCommand(CommandAvailability = CommandAvailability.Development | CommandAvailability.Full | CommandAvailability.Alpha)]
        public void SwarmDebug(bool value)
        {
            Swarm.DebugShow = value;
        }

        [GameCommand(Unlocked = false)]
        [EventMethod("MoveGroupToWaitingVehicle")]
        public void MoveGroupToWaitingVehicle(string groupId)
        {
            // A missing group or a group with no waiting vehicle logs an error and returns without
            // giving an order.
            var group = _objectsFinder.GetGroupById(groupId);
            if (group == null)
            {
                PrintLogErrorEditorOrDevBuild("Can't find group");
                return;
            }

            var vehicle = group.VehicleHandler.VehicleWaiting;
            if (!vehicle)
            {
                PrintLogErrorEditorOrDevBuild("Group with no waiting vehicle");
                return;
            }
            
            group.OrdersHandlers.GiveOrder(new TakeVehicleOrder(vehicle));
        }
        
        [EventMethod("HasAbandonedBuildingWithHeight")]
        public bool HasAbandonedBuildingWithHeight(float min, float max)
        {
            foreach (var abandonedBuilding in _spawnSystemController.AbandonedBuildings)
            {
                // The null-conditional check and Unity's bool check together skip missing or
                // destroyed buildings before the height range is tested.
                if(abandonedBuilding?.Clickable is Building building && building && building.HeightBetween(min, max))
                {
                    return true;
                }
            }

            return false;
        }
        
        [EventMethod("IsOnLand", typeof(GameConsoleCommandHandler), nameof(IsOnLandOptimized))]
        public bool IsOnLand(string key, string value, List<ISearchableObject> groups, float range)
        {
            // Builds an OpenStreetMap-style key and value tag and looks up the lands stored under
            // it. An unknown tag gives false.
            var tag = new OsmTag(key, value);

            if (_landsContainer.TagToLands.TryGetValue(tag, out var lands))
            {
                foreach (var land in lands)
                {
                    foreach (var group in groups)
                    {
                        // True as soon as any land lies within range, inclusive, of any group.
                        if (Vector3.Distance(land.Position, group.Position) <= range)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        
        private void IsOnLandOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = IsOnLand(parameters[0].Value, parameters[1].Value, parameters[2].SearchableObjects, float.Parse(parameters[3].Value, CultureInfo.InvariantCulture));
        }
        
        [EventMethod("HasMarkerId", typeof(GameConsoleCommandHandler), nameof(HasMarkerIdOptimized))]
        public bool HasMarkerId(string markerId)
        {
            // The marker found is converted to bool, which is false when no marker has that id.
            return _eventsSystemController.MarkersController.GetMarkerById(markerId);
        }
        
        private void HasMarkerIdOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = HasMarkerId(parameters[0].Value);
        }

        [EventMethod("IsEnterableTargetedBySquads", typeof(GameConsoleCommandHandler), nameof(IsEnterableTargetedBySquadsOptimized))]
        public bool IsEnterableTargetedBySquads(ISearchableObject enterable, int squadsCount)
        {
            // A null target gives false.
            if (enterable.IsNull())
            {
                return false;
            }
            
            var count = 0;
            for (var i = 0; i < _squadsController.Squads.Count; i++)
            {
                if (_squadsController.Squads[i].Movement.EnterableTarget == enterable)
                {
                    count++;
                }
            }
            
            // The count must match exactly. Two squads targeting the enterable with a squadsCount
            // of 3 gives false.
            return count == squadsCount;
        }
        
        private void IsEnterableTargetedBySquadsOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            // The companion returns false for a null or empty list and uses only the first object
            // otherwise.
            if (parameters[0].SearchableObjects.IsNullOrEmpty())
            {
                result.Value = false;
                return;
            }
            
            result.Value = IsEnterableTargetedBySquads(parameters[0].SearchableObjects[0], int.Parse(parameters[1].Value));
        }

        [GameCommand]
        public void ImmortalWalls()
        {
            foreach (var wall in _wallsController.Walls)
            {
                // Walls and gates both get the same very large maximum HP.
                wall.Health.SetMaxHp(100000000000.0f);
            }
            
            foreach (var gate in _gatesController.Gates)
            {
                gate.Health.SetMaxHp(100000000000.0f);
            }
        }
        
        [EventMethod("CitizensCount")]
        public bool CitizensCount(float count, ConditionsType.MathSign mathSign, bool dependsOnPeopleDiffLvl)
        {
            // The people count is workers plus soldiers. When the flag is set, the expected count
            // is scaled by the difficulty multiplier, so 20 with a multiplier of 1.5 becomes 30.
            float peopleCount = WorkersController.WorkersCount + SquadsController.SoldiersCount;

            if (dependsOnPeopleDiffLvl)
            {
                count *= _gameCustomize.PeopleCountMultiplier;
            }
            
            return EventDraft.CheckNumericValue(count, mathSign, peopleCount);
        }

        [GameCommand]
        public void ClearImmigrantsCd()
        {
            // Resets the immigrants cooldown so the next spawn is not delayed.
            _immigrantsSpawner.CurrentCooldown = 0;
        }
        
        [GameCommand]
        public void SpawnGroupSpawnPointAtCursor()
        {
            CursorsManager.SelectCursor(new InstantiateObjectCursor(vector3 =>
            {
                _groupSpawnPointsController.CreateSpawnPoint(vector3);
            }));
        }
        
        [GameCommand]
        public void InvokeStartMilitaryBackupSystem()
        {
            _militaryBackupController.StartMilitaryBackupSystem();          
        }
        
        [GameCommand]
        public void ShowCurrentGameCustomizationPanel()
        {
            _currentGameCustomize.Open();
        }
        
        [EventMethod("IsSquadInDistanceToDetectableObject", typeof(GameConsoleCommandHandler),nameof(IsSquadInDistanceToOptimized))]
        public bool IsSquadInDistanceToDetectableObject(string objectTag, float range)
        {
            // Squaring the range lets the loop compare squared distances without a square root. A
            // range of 10 becomes 100. The comparison is strict, so an object exactly at the range
            // does not count.
            var rangeSqrt = range * range;
            for (var i = 0; i < _squadsController.Squads.Count; i++)
            {
                var squad = _squadsController.Squads[i];

                for (var j = 0; j < squad.CollisionDetector.DetectableObjects.Count; j++)
                {
                    var obj = squad.CollisionDetector.DetectableObjects[j];
                    // Only objects that a squad's collision detector already tracks are checked,
                    // and only if their tag matches.
                    if (obj.CompareTag(objectTag))
                    {
                        if ((obj.Position - squad.Position).sqrMagnitude < rangeSqrt)
                        {
                            return true;
                        }
                    }
                }
            }


            return false;
        }
        
        private void IsSquadInDistanceToOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
        {
            result.Value = IsSquadInDistanceToDetectableObject(parameters[0].Value, float.Parse(parameters[1].Value, CultureInfo.InvariantCulture));
        }
        
        [EventMethod("ClearResourcesToFindInExpeditionTile")]
        public void ClearResourcesToFindInExpeditionTile(string markerId)
        {
            // The marker must exist and target an expedition tile. Otherwise the method logs or
            // returns.
            var marker = _eventsSystemController.MarkersController.GetMarkerById(markerId);
            if (marker)
            {
                if(marker.ExactPlaceType != PlaceTypeToSpawn.ExpeditionTile)
                    return;
                    
                var googleGeoTile = marker.AssignedExpeditionTileCoords;
                if (_expeditionGridController.AllExpeditionTiles.ContainsKey(googleGeoTile))
                {
                    // If the tile has no scavenge work, the null-conditional call does nothing.
                    _expeditionGridController.AllExpeditionTiles[googleGeoTile].ScavengeWork?.ClearResourcesToFind();
                }
                else
                {
                    Debug.LogError($"There is no expedition tile: {googleGeoTile.Tx}, {googleGeoTile.Ty}");
                }
            }
            else
            {
                Debug.LogError($"There is no marker with Id: {markerId}");
            }
        }
        
        /// <summary>
        /// Serializable so event data can hold it. MaxAmount is the total budget that
        /// TransferResources spends across all pairs.
        /// </summary>
        [System.Serializable]
        public struct TransferData
        {
            public ResourceID[] ResourceToTransfer;
            public int MaxAmount;
        }
    }
}
