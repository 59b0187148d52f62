/*
 * Registers the game scene's services with the Zenject container and then starts map generation.
 * InstallBindings first calls MarkAsInstance on three data assets, then binds the map services,
 * then runs InstallGame, which calls a fixed sequence of Init and Bind helpers that each register
 * one area: signals, time, buildings, UI canvases, input, audio, research, weather and more. Most
 * services are singletons, many of them NonLazy so they are built when the container starts;
 * others are prefab instances, memory pools or factories that take runtime arguments. A static SFX
 * config is loaded in InstallGame and read by InitMap to decide whether birds are bound.
 * Separately, OnPostResolver resolves the Map singleton and waits on its asynchronous Generate
 * call inside a coroutine.
 */
using System.Collections;
using Audio;
using CallSystem;
using Commands;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Dragging;
using Controllers.Exchange;
using Controllers.Pausing;
using Controllers.Radio;
using Controllers.Time;
using Controllers.Weather;
using Controllers.Birds;
using Data.Building;
using Data.Resorces;
using DG.Tweening;
using EventsSystem;
using EventsSystem.Signals;
using EventsSystem.Triggers;
using Expedition;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Guns;
using Gameplay.GameResources;
using Gameplay.Immigrants;
using Gameplay.LevelOfDetail;
using Gameplay.Military;
using Gameplay.MapLayers;
using Gameplay.Mood;
using Gameplay.ObjectOnMap;
using Gameplay.ObjectOnMap.Initializers;
using Gameplay.ObjectOnMap.POI;
using Gameplay.ObjectsSearching;
using Gameplay.Notifications;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Research.UI;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.CustomBuildings;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Gameplay.Scavenge;
using Gameplay.Signals;
using Gameplay.Simulators;
using Gameplay.Simulators.Fight;
using Gameplay.Stats;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.Movements;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Player.Workers.WorkSystem.Works;
using Gameplay.Units.Spawning;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Works;
using DeconstructWork = Gameplay.Units.Workers.WorkSystem.Works.DeconstructWork;
using DeconstructWorkController = Gameplay.Units.Workers.WorkSystem.DeconstructWorkController;
using Gameplay.Vehicles;
using GameCustomization;
using GameInput;
using GameInput.Installers;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapEssentials.From112.WebServices;
using MapEssentials.Temp;
using MapEssentials.TileCulling;
using Navigation;
using Navigation.Paths;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Utils.Async;
using Serialization;
using Serialization.Data;
using Serialization.SaveLoaders;
using ScritableObjectData.Face;
using ScriptableObjectScripts.Containers;
using ScriptableObjectScripts.Radio;
using SpawnSystem;
using TransmissionSystem;
using TransmissionSystem.Patterns;
using UI;
using UI.AreaWork;
using UI.Clock;
using UI.DistancePointer;
using UI.Effects;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;
using UI.InputTips;
using Gameplay.Weather;
using Gameplay.Weather.UI;
using UITools;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using ZenjectExtensions.Installers;
using System.Threading.Tasks;
using Animations.RuinedStructures;
using System;
using Core;
using Analytics;
using Task = System.Threading.Tasks.Task;
using CharacterInfo = Controllers.CharacterLogic.CharacterInfo;
using MapOperator.Runtime.Generators;

namespace Installers
{
    /// <summary>
    /// A MonoInstaller, so it sits on a scene object and its serialized fields supply the prefabs,
    /// assets and scene objects the bindings use. Fields bound FromInstance are used as given,
    /// while prefab fields are instantiated by the container.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        /// <summary>
        /// Static, so the value outlives this installer and is shared by every instance.
        /// InstallGame assigns it from Configs before InitMap reads showBirds from it; calling
        /// InitMap before that assignment would throw on a null reference.
        /// </summary>
        private static SFXConfig s_sfxConfig;
        [SerializeField] private GameObject colorSwitcherPrefab;
        [SerializeField] private GameObject mapViewModesPrefab;
        [SerializeField] private GameObject poiControllerPrefab;
        [SerializeField] private GameObject fogOfWarControllerPrefab;
        [SerializeField] private GameObject canvasManagerPrefab;
        [SerializeField] private GameObject lightControllerPrefab;
        [SerializeField] private WeatherController _weatherControllerPrefab;
        [SerializeField] private ResearchTypeView _researchTypeViewPrefab;
        [SerializeField] private ResearchView _researchViewPrefab;
        [SerializeField] private VehiclesStats vehiclesStats;
        [SerializeField] private CustomBuildingDraft[] customBuildingDrafts;
        [SerializeField] private ConfigurationData _configurationData;
        [SerializeField] private CanvasViewsContainer canvasViewsContainer;
        [SerializeField] private BirdsController birdsControllerPrefab;
        [SerializeField] private InfoPanelController infoPanelControllerPrefab;
        [SerializeField] private ResourcePanel resourcePanelPrefab;
        [SerializeField] private SoldierPanel soldierPanelPrefab;
        [SerializeField] private TreatmentBedPanel treatmentBedPanelPrefab;
        [SerializeField] private EscMenuCanvas escapeMenuCanvas;
        /// <summary>
        /// Public as well as serialized; this same asset object is marked in
        /// InitializeStaticScriptableObjects and bound by instance in
        /// BindScriptableObjectsForInitialization.
        /// </summary>
        [SerializeField] public BuildingsDatas buildingsDatas;
        [SerializeField] public RadioMessages radioMessages;
        /// <summary>
        /// FormerlySerializedAs makes Unity load a value stored under the name resorcesDatas into
        /// this field, so scene data saved under that name still fills it.
        /// </summary>
        [FormerlySerializedAs("resorcesDatas")]
        [SerializeField]public ResourcesDataContainer _resourcesDataContainer;
        [SerializeField] private FacesData _facesData;
        [SerializeField] private AgentSimulator agentSimulator;
        [SerializeField] private EventsSystemController eventsSystemController;
        [SerializeField] private PathLinesInstaller _pathLinesInstaller;
        /// <summary>
        /// The attribute lets scene data saved under the name _objectsSelector still fill this
        /// field.
        /// </summary>
        [FormerlySerializedAs("_objectsSelector")] [SerializeField] private AreaWorkObjectsSelector areaWorkObjectsSelector;
        [SerializeField] private AreaWorkIcon _areaWorkIcon;
        [SerializeField] private AreaWorkTypesContainer _areaWorkTypesContainer;
        [SerializeField] private DebrisContainer _debrisContainer;
        [SerializeField] private GameSummaryPanel gameSummaryPanel;
        [SerializeField] private AmbientHandler ambientHandlerPrefab;
        [SerializeField] private SoundEffectsHandler soundEffectsHandler;
        [SerializeField] private MapObjectsInitializer _mapObjectsInitializer;
        [SerializeField] private Farmland _farmlandPrefab;
        /// <summary>
        /// Typed Farmland like the field above; InitializeFarmlands uses it as the context prefab
        /// for the greenhouse factory.
        /// </summary>
        [SerializeField] private Farmland _greenhousePrefab;
        [SerializeField] private RadioInterferencesContainer radioInterferencesContainer;
        [SerializeField] private WorkersRadio workersRadioPrefab;
        [SerializeField] private AnimationTimeScaleController animationTimeScaleControllerPrefab;
        [SerializeField] private RadioCooldownChecker radioCooldownCheckerPrefab;
        [SerializeField] private TextureRandomizerController textureRandomizerControllerPrefab;
        [SerializeField] private VisualTipElement visualTipElementPrefab;
        [SerializeField] private VisualTipDirective visualTipDirectivePrefab;
        [SerializeField] private UISeparator uiSeparatorPrefab;
        [SerializeField] private HqSetterController hqSetterControllerPrefab;
        [SerializeField] private ViewLayersController viewLayersControllerPrefab;
        [SerializeField] private InputTipsController inputTipsControllerPrefab;
        [SerializeField] private DistancePointerController distancePointerControllerPrefab;
        [SerializeField] private DistancePointerCanvas distancePointerCanvasPrefab;
        [SerializeField] private HqSelectionCanvas hqSelectionCanvasPrefab;
        [SerializeField] private PointerPresenter pointerPresenterPrefab;
        [SerializeField] private GameplayPoiContainer _poiContainer;
        [SerializeField] private ExpeditionView _expedition;
        [SerializeField] private SpeakersMumbleData mumbleData;
        [SerializeField] private BulletTracerController bulletTracerControllerPrefab;
        [SerializeField] private BulletTracer bulletTracerPrefab;
        [SerializeField] private RuinComplexAnimation ruinComplexAnimationPrefab;
        [SerializeField] private ResearchDataContainer researchDataContainer;
        [SerializeField] private ResearchTypeDataContainer researchTypeDataContainer;
        [SerializeField] private MapIssueReportWindow mapIssueReportWindow;
        [SerializeField] private MapIssuePopupController mapIssueSelectionPopup;
        [SerializeField] private FightTensionTimer fightTensionTimerPrefab;
        [SerializeField] private Smoke _smokePrefab;
        [SerializeField] private CurrentGameCustomize currentGameCustomize;

        /// <summary>
        /// The order matters: the data assets are marked before anything is bound, BindMap adds the
        /// map services, and InstallGame runs last. InstallGame calls Container.Inject, which needs
        /// the bindings it depends on to be in place already.
        /// </summary>
        public override void InstallBindings()
        {
            InitializeStaticScriptableObjects();
            BindMap();
            InstallGame();
        }

        /// <summary>
        /// Calls MarkAsInstance on three serialized data assets before any binding exists. All
        /// three objects are bound later by instance: buildingsDatas and _facesData in
        /// BindScriptableObjectsForInitialization, and _resourcesDataContainer in InitGame. A
        /// missing reference in any of these fields throws NullReferenceException here and stops
        /// the whole install.
        /// </summary>
        private void InitializeStaticScriptableObjects()
        {
            buildingsDatas.MarkAsInstance();
            _resourcesDataContainer.MarkAsInstance();
            _facesData.MarkAsInstance();
        }

        /// <summary>
        /// Creates the game summary panel from its prefab as a singleton when the container starts.
        /// It is called from InitGame.
        /// </summary>
        private void InstallAlphaContent()
        {
            Container.Bind<GameSummaryPanel>().FromComponentInNewPrefab(gameSummaryPanel).AsSingle().NonLazy();
        }

        /// <summary>
        /// Public, unlike the other helpers. Map is a NonLazy singleton, and GenerateMap later
        /// resolves and generates that same instance.
        /// </summary>
        public void BindMap()
        {
            Container.BindInterfacesAndSelfTo<LandsContainer>().AsSingle().NonLazy();
            // Lazy: the culling manager's GameObject is created only when something first resolves
            // it, because the binding has no NonLazy and registers no lifecycle interfaces.
            Container.Bind<ObjectCullingManager>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<PoiGenerator>().AsSingle().NonLazy();
            Container.Bind<GameplayPoiContainer>().FromInstance(_poiContainer).AsSingle();
            Container.Bind<NavigationEventsHandler>().FromNewComponentOnNewGameObject().WithGameObjectName("NavigationEventsHandler").AsSingle();
            Container.Bind<Map>().AsSingle().NonLazy();
            // Binds the scene's own MapObjectsInitializer object rather than a copy; InstallGame
            // later injects into it directly with Container.Inject.
            Container.BindInstance(_mapObjectsInitializer);
            Container.Bind<DownloadAnalyticsSender>().AsSingle().NonLazy();
        }
        
        /// <summary>
        /// Runs the feature helpers in sequence. DOTween is initialised and the SFX config is
        /// loaded first, because InitMap reads s_sfxConfig further down. The two Container.Inject
        /// calls fill the serialized initializer and the path-lines installer immediately, during
        /// installation, so every binding they depend on must be registered before them.
        /// EventModeHandler and the deserialization handlers follow, and MilitaryBackupInstaller is
        /// installed last.
        /// </summary>
        private void InstallGame()
        {
            DOTween.Init();
            s_sfxConfig = Configs.GetConfig<SFXConfig>();
            Container.BindInterfacesAndSelfTo<GameInitializer>().AsSingle().NonLazy();
            // A lazy singleton on its own GameObject named CoroutineRunner, created when first
            // resolved.
            Container.Bind<CoroutineRunner>().FromNewComponentOnNewGameObject().WithGameObjectName("CoroutineRunner").AsSingle();

            InitSignals();
            InitTime();
            InitBases();
            InitLayersController();
            InitMap();
            InitEnterableSystem();
            InitGame();
            InitAudio();
            InitFoW();
            InitLightAndMainColors();
            InitMapViewModes();
            InitInput();
            InitConsoleCommands();
            BindScriptableObjectsForInitialization();
            InitializeSimulators();
            InitializeAreaWork();
            InitWeather();
            InitializeResearch();
            InitializeMood();
            BindImmigrantsSystem();
            InitTimePauseLogic();
            BindObjectsFinder();
            
            Container.Inject(_mapObjectsInitializer);
            Container.Inject(_pathLinesInstaller);

            Container.BindInterfacesAndSelfTo<EventModeHandler>().AsSingle().NonLazy();
            InitDeserializationHandlers();
            
            Container.Install<MilitaryBackupInstaller>();
        }

        /// <summary>
        /// The regather controller is NonLazy and is exposed through its interfaces, so Zenject's
        /// lifecycle hooks reach it. The gatherable container stays lazy. Called from InitGame
        /// after DeclareSignals.
        /// </summary>
        private void BindGatherableControllers()
        {
            Container.Bind<GatherableObjectContainer>().AsSingle();
            Container.BindInterfacesAndSelfTo<RegatherableObjectsController>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Registers WorkSerializer, OrdersLoader, StancesLoader and DeserializationOrderHandler as
        /// NonLazy singletons, so all four are constructed when the container starts. The first
        /// three are also reachable through their interfaces.
        /// </summary>
        private void InitDeserializationHandlers()
        {
            Container.BindInterfacesAndSelfTo<WorkSerializer>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<OrdersLoader>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<StancesLoader>().AsSingle().NonLazy();
            
            Container.Bind<DeserializationOrderHandler>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Two handlers come from prefabs and two are plain classes; all four are NonLazy
        /// singletons. MusicSystemController is the only one also bound through its interfaces.
        /// </summary>
        private void InitAudio()
        {
            Container.Bind<AmbientHandler>().FromComponentInNewPrefab(ambientHandlerPrefab).AsSingle().NonLazy();
            Container.Bind<SoundEffectsHandler>().FromComponentInNewPrefab(soundEffectsHandler).AsSingle().NonLazy();
            Container.Bind<SpeakerMumbleProvider>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MusicSystemController>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Called from InitGame. A single prefab instance provides EventsSystemController,
        /// MarkersController and an IObjectsContainer: with AsSingle the prefab is instantiated
        /// once and all three contracts come from it. AddressPattern and ImmigrantsToSpawnPattern
        /// are transient, so every injection gets a fresh object.
        /// </summary>
        private void InitEventSystem()
        {
            Container.Bind<EventSpeakerTransformGetter>().AsSingle();

            Container.Bind(typeof(EventsSystemController), typeof(MarkersController), typeof(IObjectsContainer))
                .FromComponentInNewPrefab(eventsSystemController).AsSingle().NonLazy();

            Container.Bind<EventsGroupsInfoContainer>().AsSingle();
            Container.Bind<EventTriggerManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<EventsSavedLoader>().AsSingle().NonLazy();

            Container.Bind<MarkersLoader>().AsSingle().NonLazy();

            // Declared without OptionalSubscriber, so firing it with no subscriber falls under
            // Zenject's default missing-subscriber handling, unlike the signals in DeclareSignals.
            Container.DeclareSignal<StartActionSignal>();

            Container.BindInterfacesAndSelfTo<DistanceTriggerChecker>().AsSingle().NonLazy();

            Container.Bind<EventsLimiter>().AsSingle();
            Container.Bind<AddressPattern>().AsTransient();
            Container.Bind<ImmigrantsToSpawnPattern>().AsTransient();
        }

        /// <summary>
        /// Installs SignalBus, which the declarations here and in the later helpers rely on. This
        /// is the first helper InstallGame calls, and BindMap declares no signals.
        /// </summary>
        private void InitSignals()
        {
            Container.Install<SignalBusInstaller>();
            Container.DeclareSignal<OnSaveSignal>();
            Container.DeclareSignal<OnSavedSignal>();
            Container.DeclareSignal<OnLoadSignal>();
        }

        private void InitTime()
        {
            Container.BindInterfacesAndSelfTo<TimeController>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Three NonLazy singletons bound with Bind only, so their interfaces are not registered
        /// for Zenject's lifecycle calls. TimeController itself is bound earlier, in InitTime.
        /// </summary>
        private void InitTimePauseLogic()
        {
            Container.Bind<TimeChangerController>().AsSingle().NonLazy();
            Container.Bind<PauseController>().AsSingle().NonLazy();
            Container.Bind<TimeSpeedSetter>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Groups the vehicle and custom-building bindings. InstallGame calls it right after
        /// InitTime.
        /// </summary>
        private void InitBases()
        {
            InitializeVehicles();
            InitializeCustomBuildings();
        }

        /// <summary>
        /// VehiclesStats is the serialized asset, bound as it is. Vehicle.Factory.Create takes a
        /// string, a VehicleType, a position and a rotation, and hands them to VehicleFactory,
        /// which builds the Vehicle.
        /// </summary>
        private void InitializeVehicles()
        {
            Container.Bind<VehiclesStats>().FromInstance(vehiclesStats);
            Container.BindFactory<string, VehicleType, Vector3, Quaternion, Vehicle, Vehicle.Factory>()
                .FromFactory<VehicleFactory>();
        }

        /// <summary>
        /// Binds each serialized draft as a separate CustomBuildingDraft binding without AsSingle,
        /// so the contract gets one binding per array entry. With three drafts, a consumer asking
        /// for List&lt;CustomBuildingDraft&gt; receives all three, while a consumer asking for a
        /// single CustomBuildingDraft would find several matches. An empty array adds no binding.
        /// </summary>
        private void InitializeCustomBuildings()
        {
            foreach (var draft in customBuildingDrafts)
            {
                Container.Bind<CustomBuildingDraft>().FromInstance(draft);
            }
        }

        /// <summary>
        /// The controller is created from its prefab when the container starts. ViewLayersData is
        /// declared OptionalSubscriber. The next declaration uses the array type
        /// ViewLayerGroupStatus[] itself as the signal, so firing it passes the whole array as the
        /// payload.
        /// </summary>
        private void InitLayersController()
        {
            Container.Bind<ViewLayersController>().FromComponentInNewPrefab(viewLayersControllerPrefab).AsSingle().NonLazy();
            Container.DeclareSignal<ViewLayersData>().OptionalSubscriber();
            Container.DeclareSignal<ViewLayerGroupStatus[]>();
            Container.DeclareSignal<FilterPOIChangedSignal>();
            Container.Bind<ViewLayerSwitch>().AsSingle();
            Container.Bind<StructureLabelsController>().AsSingle();
        }

        /// <summary>
        /// Birds are bound only when the static s_sfxConfig has showBirds set. When it is false no
        /// BirdsController binding exists, so any class that depends on it must take it as optional
        /// or it fails to resolve.
        /// </summary>
        private void InitMap()
        {
            Container.Bind<PoiController>().FromComponentInNewPrefab(poiControllerPrefab).AsSingle().NonLazy();
            Container.Bind<ResourcesToFindProvider>().AsSingle();

            if (s_sfxConfig.showBirds)
            {
                Container.Bind<BirdsController>().FromComponentInNewPrefab(birdsControllerPrefab).AsSingle().NonLazy();
            }
            Container.BindInterfacesAndSelfTo<StreetNamesController>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Declares the enter and exit signals and creates EnterableController at startup. It also
        /// binds Smoke.Factory: each Create call takes a ProductionWork and instantiates a new copy
        /// of the smoke prefab.
        /// </summary>
        private void InitEnterableSystem()
        {
            Container.DeclareSignal<EnteredEnterableSignal>();
            Container.DeclareSignal<ExitedEnterableSignal>();

            Container.Bind<EnterableController>().AsSingle().NonLazy();

            Container.BindFactory<ProductionWork, Smoke, Smoke.Factory>()
                .FromComponentInNewPrefab(_smokePrefab);
        }

        /// <summary>
        /// Holds the bulk of the gameplay bindings, in this order: analytics and placement,
        /// resources through ResourcesInstaller, the work system, citizens and workers, farmlands,
        /// walls, gates and towers, characters and squads, vehicles and buildings, signals,
        /// gatherables and debris, spawning, hordes, events, UI canvases and panels, works, radio,
        /// pools, expedition, and finally SwarmSystemInstaller. Nothing here resolves during
        /// install, so reordering these bindings does not change what can be injected where.
        /// </summary>
        private void InitGame()
        {
            Container.Bind<AnalyticsSender>().FromNewComponentOnNewGameObject().WithGameObjectName("AnalyticsSender").AsSingle().NonLazy();
            
            Container.Bind<PlaceableObjectRotator>().AsSingle().NonLazy();

            Container.Bind<ResourcesDataContainer>().FromInstance(_resourcesDataContainer).AsSingle();
            
            Container.Install<ResourcesInstaller>();

            InitWorkSystem();

            Container.BindInterfacesAndSelfTo<CitizensController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkersController>().AsSingle().NonLazy();
            Container.Bind<LodController>().AsSingle().NonLazy();
            Container.Bind<OnLodChangeSignal>().AsSingle().NonLazy();

            InitializeFarmlands();

            // WallFactory is a shared singleton, and Wall.Factory forwards each Create(prefab,
            // position, rotation) to it through FromIFactory and FromResolve, so anything that
            // injects WallFactory directly works with the same object. Gates and towers instead
            // use FromFactory with their own factory classes.
            Container.Bind<WallFactory>().ToSelf().AsSingle();
            Container.BindFactory<GameObject, Vector3, Quaternion, Wall, Wall.Factory>()
                .FromIFactory(x => x.To<WallFactory>().FromResolve());
            // One WallsController answers all three contracts. Listing the contracts explicitly,
            // instead of using BindInterfacesAndSelfTo, registers IDisposable so Zenject disposes
            // the controller on teardown, but leaves any other interface it implements unbound.
            // Towers, squads, vehicles and farmlands use the same pattern. Together with the
            // events prefab, this installer registers six IObjectsContainer bindings, so consumers
            // must inject them as a list.
            Container.Bind(typeof(IObjectsContainer), typeof(WallsController), typeof(IDisposable))
                .To<WallsController>().AsSingle().NonLazy();
            Container.Bind<WallConstructor>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<GatesController>().AsSingle().NonLazy();
            Container.BindFactory<GameObject, Gate, Gate.Factory>().FromFactory<GateFactory>();

            Container.Bind(typeof(IObjectsContainer), typeof(TowersController), typeof(IDisposable))
                .To<TowersController>().AsSingle().NonLazy();
            Container.BindFactory<GameObject, Tower, Tower.Factory>().FromFactory<TowerFactory>();

            // Character.Factory.Create takes a CharacterDraft, a CharacterInfo and a bool, and
            // Character.CustomFactory does the construction. CharacterInfo here is the alias for
            // the Controllers.CharacterLogic type, not UnityEngine's CharacterInfo.
            Container.BindFactory<CharacterDraft, CharacterInfo, bool, Character, Character.Factory>()
                .FromFactory<Character.CustomFactory>();

            Container.Bind<CharactersConverter>().AsSingle();
            Container.Bind<SquadSplitPreparer>().AsSingle();
            Container.Bind<ResourceDiscardController>().AsSingle();
            Container.BindInterfacesAndSelfTo<FightCounter>().AsSingle().NonLazy();
            Container.Bind<EnemyVisibilityCounter>().AsSingle().NonLazy();

            Container.Bind(typeof(IObjectsContainer), typeof(SquadsController), typeof(IDisposable))
                .To<SquadsController>().AsSingle();

            Container.BindInterfacesAndSelfTo<SquadsCreator>().AsSingle();
            Container.BindInterfacesAndSelfTo<SquadsLightsManager>().AsSingle();

            InitializeGroupFactory();

            Container.Bind(typeof(IObjectsContainer), typeof(VehiclesController), typeof(IDisposable))
                .To<VehiclesController>().AsSingle().NonLazy();

            // These are bound with their interfaces but without NonLazy. If a class implements a
            // Zenject lifecycle interface such as IInitializable or ITickable, the kernel still
            // resolves it at startup; otherwise it is created on first use.
            Container.BindInterfacesAndSelfTo<StockroomsController>().AsSingle();
            Container.BindInterfacesAndSelfTo<BuildingsController>().AsSingle();
            Container.BindInterfacesAndSelfTo<BuildingsStats>().AsSingle();
            Container.BindInterfacesAndSelfTo<HouseAssigner>().AsSingle().NonLazy();
            // HouseRequest objects come from a memory pool with no initial size, so instances are
            // created whenever the pool runs empty and are reused after Despawn.
            Container.BindMemoryPool<HouseRequest, HouseRequest.Pool>();

            DeclareSignals();

            BindGatherableControllers();

            Container.BindInstance(_debrisContainer);
            Container.Bind<DebrisGeneratorData>().AsSingle();
            // Both debris factories use DebrisFactory, so that class serves two signatures: a
            // position with a bool, and an OsmPoint.
            Container.BindFactory<Vector3, bool, Debris, Debris.Factory>().FromFactory<DebrisFactory>();
            Container.BindFactory<OsmPoint, Debris, Debris.OsmFactory>().FromFactory<DebrisFactory>();
            Container.Bind<GatherableObjectsFactory>().AsSingle();

            Container.BindInterfacesAndSelfTo<SpawnSystemController>().AsSingle().NonLazy();

            InitializeHordes();
            InitEventSystem();
            InstallAlphaContent();
            InitInputTipsPools();

            Container.BindInterfacesAndSelfTo<IdProvider>().AsSingle();

            // GameManager is a component on a new GameObject; it is created when the container
            // starts and is bound with its interfaces.
            Container.BindInterfacesAndSelfTo<GameManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AutoSaveController>().AsSingle().NonLazy();

            InitCanvasViews();

            Container.Bind<InfoPanelController>().FromComponentInNewPrefab(infoPanelControllerPrefab).AsSingle().NonLazy();
            // ResourcePanel instances come from a pool parented under a ResourcePanels group; with
            // no initial size, the first Spawn instantiates the prefab. TreatmentBedPanel below is
            // pooled the same way but without a transform group, while SoldierPanel uses a plain
            // factory that instantiates a new copy on each Create.
            Container.BindMemoryPool<ResourcePanel, ResourcePanel.Pool>()
                .FromComponentInNewPrefab(resourcePanelPrefab)
                .UnderTransformGroup("ResourcePanels");
            Container.BindFactory<SoldierPanel, SoldierPanel.Factory>()
                .FromComponentInNewPrefab(soldierPanelPrefab);
            Container.BindMemoryPool<TreatmentBedPanel, TreatmentBedPanel.Pool>()
                .FromComponentInNewPrefab(treatmentBedPanelPrefab);

            // Bound FromInstance, so the serialized canvas object is used directly rather than
            // instantiated from a prefab.
            Container.Bind<EscMenuCanvas>().FromInstance(escapeMenuCanvas).AsSingle().NonLazy();
            Container.Bind<EscMenuSwitcher>().AsSingle().NonLazy();
            // Firing ClearAllSelectedObjectsSignal calls both handlers below on the resolved
            // singletons: squads have their selection cleared, and the info panel drops its
            // highlighted building. Both lambdas ignore the signal argument.
            Container.DeclareSignal<ClearAllSelectedObjectsSignal>();
            Container.BindSignal<ClearAllSelectedObjectsSignal>().ToMethod<SquadsController>((x,y) => x.ClearSelectedSquads()).FromResolve();
            Container.BindSignal<ClearAllSelectedObjectsSignal>().ToMethod<InfoPanelController>((x,y) => x.DeselectHighlightedBuilding()).FromResolve();

            Container.Bind<DeadCharactersController>().FromNewComponentOnNewGameObject().WithGameObjectName("DeadCharacters").AsSingle();

            Container.Bind<PlaceableObjectsController>().AsSingle().NonLazy();

            Container.Bind<DeconstructWorkController>().AsSingle().NonLazy();
            Container.Bind<DeadaptationWorkController>().AsSingle().NonLazy();
            Container.Bind<WorksManager>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<Notificator>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<RadioController>().AsSingle().NonLazy();
            
            Container.Bind<AdaptController>().AsSingle().NonLazy();

            // The pool creates five ruin animation instances when the pool itself is created,
            // parented under a RuinComplexAnimations group. Spawn calls beyond those five
            // instantiate more from the prefab.
            Container.BindMemoryPool<RuinComplexAnimation, RuinComplexAnimation.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(ruinComplexAnimationPrefab)
                .UnderTransformGroup("RuinComplexAnimations");

            Container.Bind<RuinedAnimationController>().AsSingle().NonLazy();

            Container.Bind<DistancePointerController>().FromComponentInNewPrefab(distancePointerControllerPrefab).AsSingle().NonLazy();

            Container.Bind<WorkersRadio>().FromComponentInNewPrefab(workersRadioPrefab).AsSingle().NonLazy();
            Container.Bind<RadioCooldownChecker>().FromComponentInNewPrefab(radioCooldownCheckerPrefab).AsSingle().NonLazy();

            Container.Bind<BulletTracerController>().FromComponentInNewPrefab(bulletTracerControllerPrefab).AsSingle().NonLazy();
            // Fifteen tracers are created with the pool, the largest initial size in this
            // installer, and parented under BulletTracers.
            Container.BindMemoryPool<BulletTracer, BulletTracer.Pool>()
                .WithInitialSize(15)
                .FromComponentInNewPrefab(bulletTracerPrefab)
                .UnderTransformGroup("BulletTracers");
            
            Container.Bind<SquadLabelsManager>().FromNewComponentOnNewGameObject().AsSingle();

            Container.Bind<AnimationTimeScaleController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<GameOverController>().AsSingle().NonLazy();

            Container.Bind<TextureRandomizerController>().FromComponentInNewPrefab(textureRandomizerControllerPrefab).AsSingle().NonLazy();
            Container.Bind<HqSetterController>().FromComponentInNewPrefab(hqSetterControllerPrefab).AsSingle().NonLazy();
            Container.Bind<FightTensionTimer>().FromComponentInNewPrefab(fightTensionTimerPrefab).AsSingle().NonLazy();

            Container.Bind<MapIssuePopupController>().FromComponentInNewPrefab(mapIssueSelectionPopup).AsSingle().NonLazy();
            Container.Bind<MapIssueReportWindow>().FromComponentInNewPrefab(mapIssueReportWindow).AsSingle().NonLazy();

            Container.Bind<BuildingsLoader>().AsSingle().NonLazy();
            Container.Bind<StructureStateMachine.Factory>().AsSingle();
            Container.DeclareSignal<StructureStateChangedSignal>();
            Container.Bind<InputTipsController>().FromComponentInNewPrefab(inputTipsControllerPrefab).AsSingle().NonLazy();

            Container.Bind<TransmissionLogHolder>().AsSingle().NonLazy();
            
            Container.Bind<FoodConsumeController>().AsSingle().NonLazy();
            Container.Bind<DragController>().AsSingle().NonLazy();
            Container.Bind<OutlineChangeController>().AsSingle().NonLazy();

            Container.Bind<ExchangeController>().AsSingle().NonLazy();

            Container.Bind<WeaponTranslationContainer>().AsSingle().NonLazy();

            Container.BindMemoryPool<PointerPresenter, PointerPresenter.Pool>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab(pointerPresenterPrefab)
                .UnderTransformGroup("PointerPresenters");

            // As with the events prefab, one instance of the expedition prefab supplies all three
            // components.
            Container.Bind(typeof(ExpeditionView), typeof(ExpeditionGridController), typeof(ExpeditionTilesInteraction))
                .FromComponentInNewPrefab(_expedition).AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<ExpeditionScavengeController>().AsSingle().NonLazy();
            Container.Bind<ExpeditionTileSeeker>().AsSingle().NonLazy();
            Container.Bind<ExpeditionPoiDataProvider>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<GameCustomizeSerialization>().AsSingle().NonLazy();

            Container.Bind<ZoneStatsProvider>().AsSingle();
            
            // SwarmSystemInstaller is installed last inside InitGame, into this same container.
            Container.Install<SwarmSystemInstaller>();
        }

        /// <summary>
        /// Every signal here is declared OptionalSubscriber, so firing one that has no subscriber
        /// does not trip Zenject's missing-subscriber check. Signals declared elsewhere in this
        /// installer without it, such as OnSaveSignal or AssignWorkersSignal, keep the default
        /// handling.
        /// </summary>
        private void DeclareSignals()
        {
            Container.DeclareSignal<ResourceAddedToStockroomSignal>().OptionalSubscriber();
            Container.DeclareSignal<ResourceDroppedSignal>().OptionalSubscriber();
            Container.DeclareSignal<CreateSquadSignal>().OptionalSubscriber();
            Container.DeclareSignal<GroupCreateSignal>().OptionalSubscriber();
            Container.DeclareSignal<SquadStateChangedSignal>().OptionalSubscriber();
            Container.DeclareSignal<GroupBecameViableSignal>().OptionalSubscriber();
            Container.DeclareSignal<FirstHqAdaptedSignal>().OptionalSubscriber();
            Container.DeclareSignal<ProduceResourcesSignal>().OptionalSubscriber();
            Container.DeclareSignal<HqLoadedSignal>().OptionalSubscriber();
            Container.DeclareSignal<CancelAdaptationSignal>().OptionalSubscriber();
            Container.DeclareSignal<CharacterDyingSignal>().OptionalSubscriber();
            Container.DeclareSignal<RemoveOsmObjectSignal>().OptionalSubscriber();
            Container.DeclareSignal<TreeFallenSignal>().OptionalSubscriber();
            Container.DeclareSignal<RequestTreeRegrowSignal>().OptionalSubscriber();
            Container.DeclareSignal<PhysicInitializedSignal>().OptionalSubscriber();
            Container.DeclareSignal<CharacterHpSubtractedSignal>().OptionalSubscriber();
            
            // eventsSystem
            Container.DeclareSignal<GroupDiedSignal>().OptionalSubscriber();
            Container.DeclareSignal<VirtualGroupDiedSignal>().OptionalSubscriber();
            Container.DeclareSignal<GroupAttackedSignal>().OptionalSubscriber();
            Container.DeclareSignal<CharacterInsideUpdatedSignal>().OptionalSubscriber();
            Container.DeclareSignal<ImmigrantsGroupConvertedSignal>().OptionalSubscriber();
        }

        /// <summary>
        /// Three UI pools for input tips; each creates five instances with the pool, under its own
        /// transform group.
        /// </summary>
        private void InitInputTipsPools()
        {
            Container.BindMemoryPool<VisualTipElement, VisualTipElement.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(visualTipElementPrefab)
                .UnderTransformGroup("VisualTipElements");
            Container.BindMemoryPool<VisualTipDirective, VisualTipDirective.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(visualTipDirectivePrefab)
                .UnderTransformGroup("VisualTipDirectives");
            Container.BindMemoryPool<UISeparator, UISeparator.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(uiSeparatorPrefab)
                .UnderTransformGroup("UISeparators");
        }

        /// <summary>
        /// FarmlandsController follows the same three-contract pattern as the walls. Each Create
        /// call on either factory instantiates its prefab as a new GameObjectContext, builds that
        /// sub-container and resolves the Farmland from it. The plain factory uses _farmlandPrefab
        /// and GreenhouseFactory uses _greenhousePrefab, and both are parented under Farmlands.
        /// </summary>
        private void InitializeFarmlands()
        {
            Container.Bind(typeof(IObjectsContainer), typeof(FarmlandsController), typeof(IDisposable))
                .To<FarmlandsController>().AsSingle().NonLazy();

            Container.BindFactory<Farmland, Farmland.Factory>().FromSubContainerResolve()
                .ByNewContextPrefab(_farmlandPrefab).UnderTransformGroup("Farmlands").AsSingle();
            Container.BindFactory<Farmland, Farmland.GreenhouseFactory>().FromSubContainerResolve()
                .ByNewContextPrefab(_greenhousePrefab).UnderTransformGroup("Farmlands").AsSingle();
        }

        /// <summary>
        /// WorkController is created at startup. Each work factory takes its runtime arguments in
        /// the listed order: ProductionWork, ResearchWork and ForecastWork take a Structure, while
        /// DefenseWork takes an IDefensible, an IEnterable and a DefenseData. The factories have no
        /// From clause, so the container constructs the work objects and injects their remaining
        /// dependencies.
        /// </summary>
        private void InitWorkSystem()
        {
            Container.BindInterfacesAndSelfTo<WorkController>().AsSingle().NonLazy();
            Container.DeclareSignal<AssignWorkersSignal>();
            Container.DeclareSignal<FindWorkSignal>();
            Container.DeclareSignal<WorkCreatedSignal>();
            Container.DeclareSignal<SubWorkCreatedSignal>();

            Container.BindFactory<Structure, ProductionWork, ProductionWork.Factory>();
            Container.BindFactory<IDefensible, IEnterable, DefenseData, DefenseWork, DefenseWork.Factory>();
            Container.BindFactory<Structure, ResearchWork, ResearchWork.Factory>();
            Container.BindFactory<Structure, ForecastWork, ForecastWork.Factory>();
        }

        /// <summary>
        /// Each canvas is instantiated at startup from the matching prefab in canvasViewsContainer,
        /// apart from a few that come from their own serialized prefabs. CurrentGameCustomize is
        /// also created here from its prefab.
        /// </summary>
        private void InitCanvasViews()
        {
            Container.Bind<BuildingMenuCanvas>().FromComponentInNewPrefab(canvasViewsContainer.BuildingMenuCanvas).AsSingle().NonLazy();
            Container.Bind<AreaWorkMenuCanvas>().FromComponentInNewPrefab(canvasViewsContainer.AreaWorkMenuCanvas).AsSingle().NonLazy();
            Container.Bind<ViewLayersMenuCanvas>().FromComponentInNewPrefab(canvasViewsContainer.LayersMenuCanvas).AsSingle().NonLazy();
            Container.Bind<HamburgerMenuCanvas>().FromComponentInNewPrefab(canvasViewsContainer.HamburgerMenuCanvas).AsSingle().NonLazy();
            Container.Bind<ResourcesPanelCanvas>().FromComponentInNewPrefab(canvasViewsContainer.ResourcesPanelCanvas).AsSingle().NonLazy();
            Container.Bind<TimePanelCanvas>().FromComponentInNewPrefab(canvasViewsContainer.TimePanelCanvas).AsSingle().NonLazy();
            Container.Bind<SquadCanvas>().FromComponentInNewPrefab(canvasViewsContainer.SquadCanvas).AsSingle().NonLazy();
            Container.Bind<ResearchLawsCanvas>().FromComponentInNewPrefab(canvasViewsContainer.ResearchLawsCanvas).AsSingle().NonLazy();
            Container.Bind<CitizensPanelCanvas>().FromComponentInNewPrefab(canvasViewsContainer.CitizensPanelCanvas).AsSingle().NonLazy();
            Container.Bind<ZoomCanvas>().FromComponentInNewPrefab(canvasViewsContainer.ZoomCanvas).AsSingle().NonLazy();
            Container.Bind<MoodCanvas>().FromComponentInNewPrefab(canvasViewsContainer.MoodCanvas).AsSingle().NonLazy();
            Container.Bind<ObjectiveCanvas>().FromComponentInNewPrefab(canvasViewsContainer.ObjectiveCanvas).AsSingle().NonLazy();
            Container.Bind<BlipCanvas>().FromComponentInNewPrefab(canvasViewsContainer.BlipCanvas).AsSingle().NonLazy();
            Container.Bind<InputTipsCanvas>().FromComponentInNewPrefab(canvasViewsContainer.InputTipsCanvas).AsSingle().NonLazy();
            Container.Bind<ResearchCanvas>().FromComponentInNewPrefab(canvasViewsContainer.ResearchCanvas).AsSingle().NonLazy();
            Container.Bind<WeatherPanelCanvas>().FromComponentInNewPrefab(canvasViewsContainer.WeatherPanelCanvas).AsSingle().NonLazy();

            Container.Bind<GameplayUiManager>().FromComponentInNewPrefab(canvasManagerPrefab).AsSingle().NonLazy();
            Container.Bind<DistancePointerCanvas>().FromComponentInNewPrefab(distancePointerCanvasPrefab).AsSingle().NonLazy();
            Container.Bind<HqSelectionCanvas>().FromComponentInNewPrefab(hqSelectionCanvasPrefab).AsSingle().NonLazy();
            Container.Bind<DragCanvas>().FromComponentInNewPrefab(canvasViewsContainer.DragCanvas).AsSingle().NonLazy();
            Container.Bind<AutoSaveCanvas>().FromComponentInNewPrefab(canvasViewsContainer.AutoSaveCanvas).AsSingle().NonLazy();
            Container.Bind<DiscardResourceCanvas>().FromComponentInNewPrefab(canvasViewsContainer.DiscardResourceCanvas).AsSingle().NonLazy();
            Container.Bind<CurrentGameCustomize>().FromComponentInNewPrefab(currentGameCustomize).AsSingle().NonLazy();
        }

        /// <summary>
        /// The plural FromComponentsInNewPrefab binds every matching component found in the
        /// instantiated prefab, so a single-instance resolve expects each of these prefabs to hold
        /// exactly one such component.
        /// </summary>
        private void InitLightAndMainColors()
        {
            Container.Bind<ColorSwitcher>().FromComponentsInNewPrefab(colorSwitcherPrefab).AsSingle().NonLazy();
            Container.Bind<LightController>().FromComponentsInNewPrefab(lightControllerPrefab).AsSingle().NonLazy();
        }

        private void InitMapViewModes()
        {
            Container.Bind<MapViewModesController>().FromComponentsInNewPrefab(mapViewModesPrefab).AsSingle().NonLazy();
        }

        private void InitConsoleCommands()
        {
            Container.BindInterfacesAndSelfTo<GameConsoleCommandHandler>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Binds serialized assets as they are. FacesData uses BindInterfacesTo, so only its
        /// interfaces can be resolved and injecting FacesData by class fails; BuildingsDatas and
        /// RadioMessages can be resolved both ways.
        /// </summary>
        private void BindScriptableObjectsForInitialization()
        {
            Container.BindInterfacesAndSelfTo<BuildingsDatas>().FromInstance(buildingsDatas).AsSingle();
            Container.BindInterfacesAndSelfTo<RadioMessages>().FromInstance(radioMessages).AsSingle();
            Container.BindInterfacesTo<FacesData>().FromInstance(_facesData).AsSingle();
            Container.Bind<RadioInterferencesContainer>().FromInstance(radioInterferencesContainer).AsSingle();
            Container.Bind<SpeakersMumbleData>().FromInstance(mumbleData).AsSingle();
            Container.Bind<ResearchDataContainer>().FromInstance(researchDataContainer).AsSingle();
            Container.Bind<ResearchTypeDataContainer>().FromInstance(researchTypeDataContainer).AsSingle();
        }

        private void InitFoW()
        {
            Container.Bind<FogOfWarController>().FromComponentInNewPrefab(fogOfWarControllerPrefab).AsSingle().NonLazy();
        }

        private void InitWeather()
        {
            Container.Bind<WeatherController>().FromComponentInNewPrefab(_weatherControllerPrefab).AsSingle().NonLazy();
        }

        /// <summary>
        /// The keyboard controllers are NonLazy and bound with their interfaces, so each is built
        /// at start and receives Zenject's lifecycle calls. CursorsManager sits on its own new
        /// GameObject, and CursorsInstaller adds further bindings.
        /// </summary>
        private void InitInput()
        {
            Container.BindInterfacesAndSelfTo<GameKeysController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HqSelectionKeyboardController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<EscMenuKeyboardController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TransmissionKeyboardController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CityChoiceKeysController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ResearchPanelKeyboardController>().AsSingle().NonLazy();

            Container.Bind<CursorsManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Install<CursorsInstaller>();
        }

        /// <summary>
        /// Group.Factory.Create takes a string and a GroupDraft and delegates to
        /// Group.CustomFactory.
        /// </summary>
        private void InitializeGroupFactory()
        {
            Container.Bind<GroupBuilder>().AsSingle();
            Container.BindFactory<string,GroupDraft, Group, Group.Factory>().FromFactory<Group.CustomFactory>();
            Container.Bind<PlayerAffiliationProvider>().AsSingle();
            Container.Bind<Group.FractionAssigner>().AsSingle();
        }       

        private void InitializeHordes()
        {
            Container.Bind<GroupsSpawner>().AsSingle();
            Container.BindInterfacesAndSelfTo<GroupsController>().AsSingle();
        }

        /// <summary>
        /// FightSimulator is pooled without a prefab, so the pool constructs plain objects, five of
        /// them when the pool is created.
        /// </summary>
        private void InitializeSimulators()
        {
            Container.Bind<AgentSimulator>().FromInstance(agentSimulator).AsSingle();
            Container.Bind<SimulatorsController>().AsSingle();

            Container.BindMemoryPool<FightSimulator, FightSimulator.Pool>().WithInitialSize(5);
        }

        /// <summary>
        /// The objects selector is created from its prefab under ObjectsSelectors when first
        /// resolved. OnInstantiated deactivates its GameObject straight away, so it starts hidden
        /// until other code activates it; the cast holds because this binding produces only
        /// AreaWorkObjectsSelector.
        /// </summary>
        private void InitializeAreaWork()
        {
            Container.Bind<AreaWorkTypesContainer>().FromInstance(_areaWorkTypesContainer).AsSingle();
            Container.Bind<AreaWorkController>().AsSingle();
            Container.BindFactory<AreaWork, AreaWork.Factory>();

            Container.Bind<AreaWorkObjectsSelector>()
                .FromComponentInNewPrefab(areaWorkObjectsSelector)
                .UnderTransformGroup("ObjectsSelectors")
                .AsSingle().OnInstantiated((context, o) =>
                {
                    ((AreaWorkObjectsSelector) o).gameObject.SetActive(false);
                });

            Container.BindMemoryPool<AreaWorkIcon, AreaWorkIcon.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(_areaWorkIcon)
                .UnderTransformGroup("AreaWorksIcons");

            // GatherResourcesWork.Factory takes a single Data argument as its runtime input.
            Container.BindFactory<GatherResourcesWork.Data, GatherResourcesWork, GatherResourcesWork.Factory>();

            // The runtime arguments are the structure, then a float and an int. DeadaptationWork
            // below takes a building in the structure's place.
            Container.BindFactory<Structure, float, int, DeconstructWork, DeconstructWork.Factory>();
            Container.BindFactory<Building, float, int, DeadaptationWork, DeadaptationWork.Factory>();

            Container.Bind<FallAnimation>().AsSingle();
        }

        /// <summary>
        /// Each Create call on the two view factories instantiates a fresh copy of the view prefab.
        /// </summary>
        private void InitializeResearch()
        {
            Container.BindInterfacesAndSelfTo<ResearchController>().AsSingle().NonLazy();
            Container.BindFactory<ResearchTypeView, ResearchTypeView.Factory>().FromComponentInNewPrefab(_researchTypeViewPrefab);
            Container.BindFactory<ResearchView, ResearchView.Factory>().FromComponentInNewPrefab(_researchViewPrefab);
        }

        private void InitializeMood()
        {
            Container.BindInterfacesAndSelfTo<MoodController>().AsSingle().NonLazy();
        }
        
        /// <summary>
        /// ImmigrantsSpawner is bound with its interfaces and ImmigrantsController only by class;
        /// neither is NonLazy. The two immigrant signals are declared without OptionalSubscriber.
        /// </summary>
        private void BindImmigrantsSystem()
        {
            Container.BindInterfacesAndSelfTo<ImmigrantsSpawner>().AsSingle();
            Container.Bind<ImmigrantsController>().AsSingle();
            Container.DeclareSignal<ImmigrantsSpottedSignal>();
            Container.DeclareSignal<ImmigrantsReachedHqSignal>();
        }

        private void BindObjectsFinder()
        {
            Container.Bind<ObjectsFinder>().AsSingle();
            Container.Bind<OrderDraftResolver>().AsSingle();
        }
        
        /// <summary>
        /// Starts GenerateMap as a coroutine on this installer, so the wait for generation stops if
        /// this GameObject is deactivated or destroyed.
        /// </summary>
        public void OnPostResolver()
        {
            StartCoroutine(GenerateMap());
        }

        /// <summary>
        /// Resolves the Map singleton bound in BindMap, starts its Generate task, passes the task
        /// to WrapErrors, and yields until the task's enumerator finishes. The coroutine ends when
        /// generation does.
        /// </summary>
        private IEnumerator GenerateMap()
        {
            Task task = Container.Resolve<Map>().Generate();
            task.WrapErrors();
            yield return task.AsIEnumerator();
        }
    }
}
