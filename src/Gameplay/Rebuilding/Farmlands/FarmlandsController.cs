/*
 * Tracks placed farmlands and greenhouses, creates them through a placement cursor, and rebuilds
 * them from saved data. Each new structure comes from one of two factories, is subscribed to its
 * placed and destroyed events, and is registered with the notificator. It enters the list only
 * when its placed event fires, and it leaves the list when destroyed or removed. That list is both
 * the searchable object set and the order used to cycle to the next or previous farmland. Saving
 * passes the controller to a serialized form, and loading respawns each saved structure according
 * to its saved state.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Gameplay.ObjectsSearching;
using Gameplay.Notifications;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Player;
using GameInput;
using ScriptableObjectScripts.InputTips;
using ScriptableObjectScripts.Radio;
using Serialization;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Gameplay.Rebuilding.Farmlands
{
    public class FarmlandsController : SerializableType, IObjectsContainer
    {
        /// <summary>
        /// Static, so every reader sees the value written by the most recent constructor, in world
        /// units rather than the config's meters.
        /// </summary>
        public static float FarmlandSize;

        private readonly Farmland.Factory _factory;
        private readonly Farmland.GreenhouseFactory _greenhouseFactory;
        private readonly List<Farmland> _farmlands;
        private readonly WorkersRadio _workersRadio;
        private readonly Notificator _notificator;
        private readonly InputTipsController _inputTipsController;
        private readonly PlaceableObjectRotator _placeableObjectRotator;
        private readonly SignalBus _signalBus;
        private Action _cursorDeselectedHandler;
        private Action _hideFarmCursorTipHandler;

        public static float HalfFarmlandSize => FarmlandSize * .5f;

        public PlaceObjectsInSingleLineCursor FarmlandCursor { get; private set; }

        public IReadOnlyList<Farmland> Farmlands => _farmlands;

        public SearchType SearchType => SearchType.Farm;
        public Type ContainerObjectType => typeof(Farmland);

        public IReadOnlyList<ISearchableObject> Objects => _farmlands;

        [Inject]
        public FarmlandsController(Farmland.Factory factory, MapEssentials.Map map, FarmlandsConfig config,
            WorkersRadio workersRadio, Notificator notificator, InputTipsController inputTipsController,
            PlaceableObjectRotator placeableObjectRotator, SignalBus signalBus, Farmland.GreenhouseFactory greenhouseFactory)
        {
            _factory = factory;
            _greenhouseFactory = greenhouseFactory;
            _workersRadio = workersRadio;
            _notificator = notificator;
            _farmlands = new List<Farmland>();
            _inputTipsController = inputTipsController;
            _placeableObjectRotator = placeableObjectRotator;
            _signalBus = signalBus;

            FarmlandSize = map.Mapper.MetricUnits.MeterToWorldUnits(config.farmlandSize);
            FarmlandCursor = new PlaceObjectsInSingleLineCursor();
        }

        /// <summary>
        /// Cycles forward with wrap-around: with three farmlands, the one at index 2 yields the one
        /// at index 0. A farmland that is not in the list is returned unchanged.
        /// </summary>
        public Farmland GetNextFarmland(Farmland currentFarmland)
        {
            var index = _farmlands.IndexOf(currentFarmland);

            if (index < 0)
                return currentFarmland;

            if (index == _farmlands.Count - 1)
                return _farmlands[0];

            return _farmlands[index + 1];
        }

        /// <summary>
        /// Mirror of GetNextFarmland: index 0 wraps to the last element, and an unlisted farmland
        /// is returned as given.
        /// </summary>
        public Farmland GetPreviousFarmland(Farmland currentFarmland)
        {
            var index = _farmlands.IndexOf(currentFarmland);

            if (index < 0)
                return currentFarmland;

            if (index == 0)
                return _farmlands[_farmlands.Count - 1];

            return _farmlands[index - 1];
        }

        /// <summary>
        /// Other selections are cleared first, even when the farmland cursor is already selected
        /// and the call returns early. The draft id decides which factory the cursor calls on each
        /// placement: an id of exactly bld_farm gives a farmland, and any other id gives a
        /// greenhouse.
        /// </summary>
        public void CreateFarmlands(Action OnCursorDeselected, PlaceableObjectDraft placeableObjectDraft)
        {
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();

            if (CursorsManager.IsCursorSelected(FarmlandCursor))
                return;
            
            if(placeableObjectDraft.Id == "bld_farm")
                FarmlandCursor.Init(CreateFarmland, Vector3.one * 3, placeableObjectDraft, _placeableObjectRotator);
            else
                FarmlandCursor.Init(CreateGreenhouse, Vector3.one * 3, placeableObjectDraft, _placeableObjectRotator);
            _inputTipsController.ShowInputTip(InputTipDataId.FarmCursorTip);

            // Handlers from the previous call are removed first. The handler that hides the input
            // tip is attached only when a callback is given, so with null the tip stays shown after
            // deselect.
            FarmlandCursor.OnDeselect -= _cursorDeselectedHandler;
            FarmlandCursor.OnDeselect -= _hideFarmCursorTipHandler;
            if (OnCursorDeselected != null)
            {
                _cursorDeselectedHandler = OnCursorDeselected;
                _hideFarmCursorTipHandler = () => _inputTipsController.HideInputTip(InputTipDataId.FarmCursorTip);
                FarmlandCursor.OnDeselect += _cursorDeselectedHandler;
                FarmlandCursor.OnDeselect += _hideFarmCursorTipHandler;
            }
            
            CursorsManager.SelectCursor(FarmlandCursor);
        }

        /// <summary>
        /// Passed to the cursor as its creation callback and also used during loading. The new
        /// farmland is wired up here but is not listed yet.
        /// </summary>
        private Farmland CreateFarmland()
        {
            var farmland = _factory.Create();
            InitializeFarmland(farmland);
            return farmland;
        }
        
        private Farmland CreateGreenhouse()
        {
            var farmland = _greenhouseFactory.Create();
            InitializeFarmland(farmland);
            return farmland;
        }

        /// <summary>
        /// Subscribes to destruction and placement and registers the farmland as a notification
        /// source. List membership waits for OnFarmlandPlaced.
        /// </summary>
        private void InitializeFarmland(Farmland farmland)
        {
            farmland.OnStructureDestroyed += RemoveFarmland;
            farmland.OnPlaced += OnFarmlandPlaced;
            _notificator.AddSource(farmland);
        }

        /// <summary>
        /// Runs when the structure is placed: it joins the list, and its state machine moves to
        /// Constructing.
        /// </summary>
        private void OnFarmlandPlaced(Structure farmlandStructure)
        {
            var farmland = farmlandStructure as Farmland;
            _farmlands.Add(farmland);

            farmlandStructure.StateMachine.ChangeTo(StructureStateType.Constructing);
        }

        /// <summary>
        /// Handler for the destroyed event. The workers radio announces the loss only when hordes
        /// destroyed the structure. The notification source is removed here, and then the public
        /// overload unsubscribes the events and removes the farmland from the list. Structures that
        /// are not a Farmland are ignored.
        /// </summary>
        private void RemoveFarmland(Structure structure, DestroyReason destroyReason)
        {
            var farmland = structure as Farmland;

            if (farmland != null)
            {
                if (destroyReason == DestroyReason.DestroyByHordes)
                {
                    _workersRadio.SayBuildingLost(structure);
                }
                
                _notificator.RemoveSource(structure);
                
                RemoveFarmland(farmland);
            }
        }

        /// <summary>
        /// Unsubscribes both events and removes the farmland from the list. Unlike the destruction
        /// handler, it leaves the notification source registered. For a farmland that is not in the
        /// list, only the unsubscribing has any effect.
        /// </summary>
        public void RemoveFarmland(Farmland farmland)
        {
            farmland.OnStructureDestroyed -= RemoveFarmland;
            farmland.OnPlaced -= OnFarmlandPlaced;
            _farmlands.Remove(farmland);
        }
        
        /// <summary>
        /// Builds the serialized snapshot from this controller and stores it on the save data
        /// carried by the signal.
        /// </summary>
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            var farmlandsControllerSerialized = new FarmlandsControllerSerialized();
            farmlandsControllerSerialized.Serialize(this);
            
            saveSignal.SaveData.FarmlandsControllerSerialized = farmlandsControllerSerialized;
        }

        /// <summary>
        /// Rebuilds each saved structure according to its state. Deconstructing is restored as a
        /// completed farm. Repairing is restored as a completed farm that goes back to Ruined if it
        /// was ruined before. The remaining named states spawn nothing, and any value outside the
        /// listed cases throws.
        /// </summary>
        public override void Load()
        {
            foreach (var placeableStructure in SaveHandler.SaveData.FarmlandsControllerSerialized.Farmlands)
            {
                PlaceableStructure structure = null;
                
                switch (placeableStructure.StructureStateType)
                {
                    case StructureStateType.Constructing:
                        structure = SpawnFarmland(placeableStructure);
                        break;
                    
                    case StructureStateType.Completed:
                        structure = SpawnCompletedFarm(placeableStructure);
                        break;
                    
                    case StructureStateType.Ruined:
                        structure = SpawnRuinedFarmland(placeableStructure);
                        break;
                    
                    case StructureStateType.Repairing:
                        structure = SpawnFarmReadyForRepair(placeableStructure);
                        break;
                    
                    case StructureStateType.Deconstructing:
                        structure = SpawnCompletedFarm(placeableStructure);
                        break;
                    
                    case StructureStateType.None:
                        break;
                    case StructureStateType.Empty:
                        break;
                    case StructureStateType.Abandoned:
                        break;
                    case StructureStateType.Placing:
                        break;
                    case StructureStateType.Demolishing:
                        break;
                    case StructureStateType.Rubble:
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Skips the states that spawned nothing, so saved data is applied only to a
                // structure that exists.
                if (structure)
                    structure.LoadPlaceable(placeableStructure);
            }
        }

        /// <summary>
        /// Spawns at the saved placement and finishes construction at once.
        /// </summary>
        private Farmland SpawnCompletedFarm(SerializedPlaceableStructure placeableStructure)
        {
            var farmland = SpawnFarmland(placeableStructure);
            
            farmland.BuildImmediately();

            return farmland;
        }
        
        /// <summary>
        /// Construction is finished first. The forced switch to Ruined happens only when the saved
        /// previous state was Ruined; otherwise the farm stays completed.
        /// </summary>
        private Farmland SpawnFarmReadyForRepair(SerializedPlaceableStructure placeableStructure)
        {
            var farmland = SpawnFarmland(placeableStructure);
            
            farmland.BuildImmediately();

            if (placeableStructure.PreviousStructureStateType == StructureStateType.Ruined)
            {
                farmland.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            }

            return farmland;
        }

        /// <summary>
        /// Picks the factory with the same id rule as CreateFarmlands, then places the structure
        /// from the saved data.
        /// </summary>
        private Farmland SpawnFarmland(SerializedPlaceableStructure placeableStructure)
        {
            Farmland farmland;

            if(placeableStructure.PlaceableDraftId == "bld_farm")
                farmland = CreateFarmland();
            else
                farmland = CreateGreenhouse();
            
            farmland.PlaceBeforeLoad(placeableStructure);
            
            return farmland;
        }

        /// <summary>
        /// Construction is finished immediately before the structure is forced to Ruined.
        /// </summary>
        private Farmland SpawnRuinedFarmland(SerializedPlaceableStructure placeableStructure)
        {
            var farmland = SpawnFarmland(placeableStructure);
            
            farmland.BuildImmediately();
            
            farmland.StateMachine.ChangeTo(StructureStateType.Ruined, true);

            return farmland;
        }
    }
}
