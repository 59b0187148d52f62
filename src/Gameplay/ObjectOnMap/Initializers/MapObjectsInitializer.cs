/*
 * Turns generated map objects into gameplay objects. Each object reaches Apply, which hands
 * ApplyMapObject to the game initializer; that method then runs two switches on the object's type.
 * The first stores lands in the lands container and stops there, and puts several plain object
 * types into culling groups. The second gives buildings their gameplay, destruction and navigation
 * components, registers gatherable objects, injects dependencies and turns abandoned vehicles into
 * gameplay vehicles. Culling registration goes through AddToGroups, which picks one or several
 * culling groups by radius and hides objects that fall in no group.
 */
using System;
using ZenjectExtensions.Installers;
using Audio;
using Core;
using Core.Configs;
using Gameplay.Buildings;
using Gameplay.Core.Icons;
using Gameplay.GameResources;
using Gameplay.LevelOfDetail;
using Gameplay.MapLayers;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Scavenge;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using MapEssentials;
using MapEssentials.Temp;
using MapEssentials.MapObjects.Modifiers;
using MapEssentials.TileCulling;
using MapOperator.Runtime.MapObjects;
using ScriptableObjectScripts.Containers;
using ScriptableObjectScripts.Radio;
using UI.MapIcons;
using UnityEngine;
using Zenject;
using Controllers;
using Controllers.Time;
using Data.Resorces;
using Pathfinding;
using Utilities.Physic;
using Object = UnityEngine.Object;
using MapOperator.Runtime.Generators;

namespace Gameplay.ObjectOnMap.Initializers
{
    [CreateAssetMenu(menuName = "MapOperator/Modifiers/MapObjectsInitializer",
    fileName = "MapObjectsInitializer")]
    public class MapObjectsInitializer : ScriptableObject
    {
        /// <summary>
        /// Applied to each building's map object after its gameplay components are set up.
        /// </summary>
        [SerializeField] 
        private BuildingStyle _buildingStyle;
        
        /// <summary>
        /// Filled by the Inject method below, alongside the field injections; the container injects
        /// components on non-building objects.
        /// </summary>
        private DiContainer _container;
        private BuildingsController _buildingsController;

        private ObjectCullingManager _objectCullingManager;
        private VehiclesController _vehiclesController;

        [Inject]
        private Gameplay.Vehicles.Vehicle.Factory _vehicleFactory;

        [Inject]
        private LandsContainer _landsContainer;
        
        [Inject]
        private GatherableObjectContainer _gatherableObjectContainer;
        
        [Inject]
        private Debris.Factory _debrisFactory;
        
        [Inject]
        private BuildingDestructionConfig _buildingDestructionConfig;

        [Inject]
        private Map _map;
        
        [Inject]
        private DebrisGeneratorData _debrisGeneratorData;
        
        [Inject]
        private SignalBus _signalBus;
        
        [Inject]
        private SFXConfig _sfxConfig;

        [Inject]
        private AdaptConfig _adaptConfig;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private AudioManager _audioManager;

        [Inject]
        private InfoPanelController _infoPanelController;

        [Inject]
        private TimeController _timeController;

        [Inject] 
        private ResourcesDataContainer _resourcesDataContainer;

        [Inject]
        private OnLodChangeSignal _onLodChangeSignal;

        [Inject]
        private SoundEffectsHandler _soundEffectsHandler;

        [Inject]
        private EconomyConfig _economyConfig;

        [Inject]
        private StockroomsController _stockroomcontroller;

        [Inject]
        private ResourcesToFindProvider _resourcesToFindProvider;

        [Inject]
        private StructureIcon.Factory _structureIconFacotry;
        
        [Inject]
        private ViewLayersController _viewLayersController;
        
        [Inject]
        private ResourceIconFactory _resourcesIconsFactory;

        [Inject]
        private StructureStateMachine.Factory _structureStateMachineFactory;
        
        [Inject]
        private PoiIconFactory _poiIconFacotry;

        [Inject]
        private CoroutineRunner _corutineRunner;

        [Inject]
        private FirstHqConfig _firstHqConfig;

        [Inject]
        private PlayerAffiliationProvider _playerAffiliationProvider;

        [Inject]
        private WorkersRadio _workersRadio;

        [Inject] 
        private POI.PoiController _poiController;

        [Inject]
        private BillboardsPoolManager _billboardsPoolManager;

        [Inject]
        private GameInitializer _gameInitializer;

        /// <summary>
        /// Zenject calls this while injecting the asset; every field it sets must be in place
        /// before any Apply call.
        /// </summary>
        [Inject]
        public void Inject(DiContainer container, BuildingsController buildingsController,
            ObjectCullingManager objectCullingManager, VehiclesController vehiclesController)
        {
            _container = container;
            _buildingsController = buildingsController;
            _objectCullingManager = objectCullingManager;
            _vehiclesController = vehiclesController;
        }

        [UsedImplicitly]
        public void Apply(MapObject mapObject)
        {
            // The mapping runs through the game initializer's TryInvokeGameInitAction rather than
            // directly, so when it actually runs depends on that method.
            _gameInitializer.TryInvokeGameInitAction(()=> { ApplyMapObject(mapObject); });
        }

        private void ApplyMapObject(MapObject mapObject)
        {
            switch (mapObject)
            {
                // Lands are hidden and stored, and the return skips the second switch entirely.
                case Land land:
                    land.GameObject.SetActive(false);
                    _landsContainer.Add(new LandsContainer.Land(land));
                    return;
                // These types are added to culling at their own position; SimpleMapObject and
                // OsmPointsObject also reach the second switch.
                case OsmPointsObject _:
                case Driveway _:
                case Pitch _:
                case Decoration _:
                case TrashContainer _:
                case SimpleMapObject _:
                    AddToGroups(mapObject);
                    break;
            }

            switch (mapObject)
            {
                case MapOperator.Runtime.MapObjects.Building building:
                    // The gameplay Building component is created first because the destruction
                    // component and both inject calls take it.
                    var buildingComponent = building.GameObject.AddComponent<Gameplay.Buildings.Building>();
                    building.GameObject.AddComponent<DynamicTriggerInvoker>();

                    var buildingDestruction = building.GameObject.AddComponent<BuildingDestruction>();
                    buildingDestruction.Constructor(_debrisFactory, buildingComponent, _buildingDestructionConfig,
                        _map, _debrisGeneratorData);
                    
                    // Both inject calls run before TryAddBuilding, so the controller receives a
                    // fully wired building.
                    buildingComponent.Inject(_signalBus, _sfxConfig, _adaptConfig, _resourcesController, 
                        _audioManager, _infoPanelController, _timeController, _resourcesDataContainer, _onLodChangeSignal,
                        _soundEffectsHandler, _economyConfig, _map, _stockroomcontroller);
                    
                    buildingComponent.InjectBuilding(building, _resourcesToFindProvider, _resourcesController, _signalBus, 
                        buildingDestruction,_structureIconFacotry, _economyConfig, _viewLayersController, _resourcesIconsFactory,
                        _structureStateMachineFactory, _poiIconFacotry, _adaptConfig, _corutineRunner, _firstHqConfig,
                        _playerAffiliationProvider, _workersRadio, _poiController, _billboardsPoolManager);
                    
                    // Only buildings the controller accepts get an optimized mesh and a solid,
                    // static recast mesh object marked as an unwalkable surface for the
                    // pathfinding graph.
                    if (_buildingsController.TryAddBuilding(buildingComponent))
                    {
                        var meshFilterGo = building.GameObject.GetComponent<MeshFilter>();
                        meshFilterGo.mesh.Optimize();
                        var recastMesh = building.GameObject.AddComponent<RecastMeshObj>();
                        recastMesh.solid = true;
                        recastMesh.dynamic = false;
                        recastMesh.mode = RecastMeshObj.Mode.UnwalkableSurface;
                    }
                    // Style and culling are applied whether or not the controller accepted the
                    // building. The culling radius is the larger of the height and the longer
                    // footprint side: a 10 by 6 building 15 high gets 15, which is above 3, so it
                    // spans several groups.
                    var buildingBiggestSize = Mathf.Max(building.AABB.width, building.AABB.height);
                    _buildingStyle.Apply(mapObject);
                    
                    // add as object with larger radius for culling (prevent disappearing objects such as trees behind of buildings)
                    AddToGroups(building, Mathf.Max(building.Height, buildingBiggestSize));
                    break;
                case MapOperator.Runtime.MapObjects.Tree _:
                case StreetLight _:
                case MapOperator.Runtime.MapObjects.Vehicle _:
                case SimpleMapObject _:
                case OsmPointsObject _:
                    // Only objects carrying a GatherableObject get the map ID and culling
                    // registration; a rejected registration destroys the map object and ends
                    // processing.
                    if (mapObject.GameObject.TryGetComponent(out GatherableObject gatherableObject))
                    {
                        gatherableObject.Id = mapObject.ID;
                        
                        if (!_gatherableObjectContainer.AddGatherableObj(gatherableObject))
                        {
                            mapObject.Destroy();
                            return;
                        }
                        
                        AddToGroups(mapObject);
                    }
                    
                    // Injection runs for every object of these types, gatherable or not, so
                    // [Inject] members on the object's components are filled here.
                    _container.InjectGameObject(mapObject.GameObject);

                    // A vehicle component marks an abandoned vehicle: the vehicles controller
                    // takes it, and a signal asks for removal of the OSM point with the same ID.
                    if (mapObject.GameObject.TryGetComponent(out Gameplay.Vehicles.Vehicle vehicle))
                    {
                        _vehiclesController.InitAbandonedVehicle(vehicle);
                        _signalBus.Fire(new RemoveOsmObjectSignal(mapObject.ID, OsmObjectsTypes.OsmPoint));
                    }
                    break;
                // Tombstones only need culling registration.
                case Tombstone:
                    AddToGroups(mapObject);
                    break;
            }
        }

        /// <summary>
        /// A radius of 0 (the default) or up to 3 uses the single group at the object's position.
        /// Above 3, the object joins every group returned for that radius, so large buildings stay
        /// registered with neighbouring groups.
        /// </summary>
        private void AddToGroups(MapObject mapObject, float radius = 0)
        {
            var cullingObject = new CullingObject(mapObject.GameObject, CullingObject.DisableMode.Renderers);

            if (radius > 3)
            {
                var groups = _objectCullingManager.GetGroupsAt(cullingObject.GameObject.transform.position, radius);
                foreach (var group in groups)
                {
                    AddToGroup(group, cullingObject);
                }
            }
            else
            {
                var group = _objectCullingManager.GetGroupAt(cullingObject.GameObject.transform.position);
                AddToGroup(group, cullingObject);
            }
        }

        /// <summary>
        /// An object outside every culling group is deactivated instead of being registered.
        /// </summary>
        private void AddToGroup(ObjectCullingGroup group, CullingObject cullingObject)
        {
            if (group != null)
            {
                group.AddObject(cullingObject);
            }
            else
            {
                cullingObject.GameObject.SetActive(false);
            }
        }
    }
}
