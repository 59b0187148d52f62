/*
 * Coordinates a game session: Zenject injects the controllers, and Initialize wires the save
 * handler, the clock and map generation. Start hooks the load signal, game start and the loss of
 * the HQ. Headquarters setup runs both when the map is generated and when the game starts, and
 * each pass is skipped once a main HQ exists. Each pass either adapts a recommended building at
 * once or hands over to the HQ setter with HQ selection keys. Update drives four groups of
 * controllers on independent tick rates. Save and load signals copy three counters between
 * controllers and SaveData.
 */
using System;
using System.Collections;
using Achievements;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Pausing;
using Controllers.Time;
using Core;
using DialogueSystem.Runtime.Core;
using Expedition;
using Game;
using Gameplay.Buildings;
using Gameplay.Immigrants;
using Gameplay.Military;
using Gameplay.Mood;
using Gameplay.Research;
using Gameplay.Signals;
using Gameplay.Simulators;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.Movements;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Vehicles;
using GameInput;
using Cameras;
using Serialization;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using UnityEngine;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Extensions;
using Settings;
using Zenject;
using ZenjectExtensions.Installers;
using Core.Configs;
using GameCustomization;
using Data.Building;
using MapEssentials.From112.WebServices;
using UI.Clock;
using UI.Tooltips;

public class GameManager : ExtendedMonoBehavior
{
    [SerializeField] private TimeController timer;

    private GroupsController _groupsController;
    public const string PlayerActionsLogPrefix = "Player Action - ";
	
    private Map _map;
    
    [Inject]
    private AgentSimulator _agentSimulator;

    [Inject] 
    private SquadsController _squadsController;

    [Inject] 
    private WorkersController _workersController;

    [Inject] 
    private BuildingsController _buildingsController;

    [Inject] 
    private SimulatorsController _simulatorsController;

    [Inject]
    private DialogueManager _dialogueManager;

    [Inject] 
    private SignalBus _signalBus;

    [Inject] 
    private ImmigrantsSpawner _immigrantsSpawner;

    [Inject] 
    private PauseController _pauseController;

    [Inject] 
    private MoodController _moodController;
    
    [Inject]
    private AchievementsManager _achievementsManager;
    
    [Inject]
    private MilitaryBackupController _militaryBackupController;
   
    [Inject]
    private ImmigrantsController _immigrantsController;

    [Inject] 
    private DeadCharactersController _deadCharactersController;

    [Inject] 
    private AreaWorkController _areaWorkController;

    [Inject] 
    private CitizensController _citizensController;
    
    private GameOverController _gameOverController;
    private HqSetterController _hqSetterController;
    private KeyboardControllersManager _keyboardControllers;
    private TimeSpeedSetter _timeSpeedSetter;
    private WorkController _workController;
    private FirstHqConfig _firstHqConfig;

    /// <summary>
    /// Four independent tick groups: each TickRateN is the interval in seconds for its group, and
    /// each TickTimerN accumulates frame time toward it. As public fields they are serialized by
    /// Unity, so the rates come from the scene or prefab.
    /// </summary>
    public float TickRate;
    public float TickRate1;
    public float TickRate2;
    public float TickRate3;
    public float TickTimer;
    public float TickTimer1;
    public float TickTimer2;
    public float TickTimer3;
    
    /// <summary>
    /// Zenject calls this with the scene bindings. SaveHandler.Init must run before SetTimer,
    /// because SetTimer reads SaveHandler.SaveData.TimeData. The clock's settings are loaded before
    /// SetTimer initializes it.
    /// </summary>
    [Inject]
    public void Initialize
    (
        TimeController timeController,
        GroupsController groupsController, 
        SquadsController squadsController,
        Map map,
        GameOverController gameOverController,
        HqSetterController hqSetterController,
        KeyboardControllersManager keyboardControllers,
        TimeSpeedSetter timeSpeedSetter,
        WorkController workController,
        GameCustomize gameCustomize,
        FirstHqConfig firstHqConfig
    )
    {
        timer = timeController;
        _groupsController = groupsController;
        _map = map;
        _gameOverController = gameOverController;
        _hqSetterController = hqSetterController;
        _keyboardControllers = keyboardControllers;
        _timeSpeedSetter = timeSpeedSetter;
        _workController = workController;
        _firstHqConfig = firstHqConfig;
        
        timer.LoadSettings();
        
        // Generation can finish later; OnMapGenerated then switches to game keys and runs the
        // first HQ pass.
        _map.OnGenerated += OnMapGenerated;
        
        SaveHandler.Init(_map, _signalBus, gameCustomize);
        _signalBus.Subscribe<OnSaveSignal>(OnSave);
        
        SetTimer();
    }

    private void Awake()
    {
        // Registers this object and the military backup controller as dialogue function libraries.
        // The public bool methods further down each return true and are not called from this file.
        _dialogueManager.AddFunctionLibrary(this);
        _dialogueManager.AddFunctionLibrary(_militaryBackupController);
        TooltipManager.Instance.Init(AppStatesToShowTooltip.Game);

        // Writes the building, research, vehicle, gear and weapon data to JSON each time this
        // object wakes.
        PlaceableObjectDraft.WriteToJson();
        ResearchData.WriteToJson();
        VehicleData.WriteToJson();
        Gear.WriteToJson();
        Weapon.WriteToJson();
    }

    private void Start()
    {
        // Each subscription made here is paired with an unsubscription in OnDestroy.
        _signalBus.Subscribe<OnLoadSignal>(OnLoadSave);
        GameInitializer.OnGameStart += OnGameStarted;
        // Losing the last HQ goes straight to the game-over controller.
        _buildingsController.OnNoHq += _gameOverController.HandleHqFallen;
    }

    private void OnGameStarted()
    {
        // HQ assignment runs first; the physics signal is deferred to the next fixed update.
        HandleHqAssignmentOnGameStarted();
        StartCoroutine(WaitForPhysic());
    }

    IEnumerator WaitForPhysic()
    {
        yield return new WaitForFixedUpdate(); // Ensures our timing events run after Unity's physics are processed.
        _signalBus.Fire<PhysicInitializedSignal>();
    }
    
    private void OnMapGenerated(Map map)
    {
        _keyboardControllers.SetKeyboardController<GameKeysController>();
        HandleHqAssignmentOnMapGenerated();
    }

    private void HandleHqAssignmentOnMapGenerated()
    {
        // Returns early when a main HQ already exists.
        if (_buildingsController.IsMainHeadquarterExists)
        {
            return;
        }

        var hqFromLatLon = _map.GetLatLonHq();
        // The first-HQ handler is hooked before either branch, so it sees the adaptation whether
        // it happens here at once or later through the HQ setter.
        BuildingsController.OnBuildingAdapted += _buildingsController.HandleFirstHeadquarterAdapt;

        // A recommended starting tile gets its HQ adapted immediately and bypasses the HQ setter.
        if (IsTileRecommended(out var tile))
        {
            ChooseHqForRecommendedPlaces(tile);
            return;
        }
        
        _hqSetterController.HandleOnMapGenerated(hqFromLatLon);
    }

    /// <summary>
    /// Mirrors the map-generated pass. Only a tile that is not recommended needs the player to pick
    /// an HQ, so only then are the HQ selection keys enabled and the setter told that the game
    /// started.
    /// </summary>
    private void HandleHqAssignmentOnGameStarted()
    {
        if (_buildingsController.IsMainHeadquarterExists)
        {
            return;
        }

        var hqFromLatLon = _map.GetLatLonHq();
        if (!IsTileRecommended(out _))
        {
            _keyboardControllers.SetKeyboardController<HqSelectionKeyboardController>();
            _hqSetterController.HandleGameStarted(hqFromLatLon);
        }
    }

    /// <summary>
    /// True only when the save's tile coordinates are on the recommended list and the listed HQ
    /// building id resolves through the buildings controller. The tile is output even when the
    /// building lookup fails, and it is null when the tile is not listed.
    /// </summary>
    private bool IsTileRecommended(out ConfigurationData.StartingTile tile)
    {
        bool isTileRecommended = CheckIsTileRecommended(out var recommendedTiles)
                                 && _buildingsController.GetBuildingById(recommendedTiles.BuildingIdForHq);
        tile = recommendedTiles;
        
        return isTileRecommended;
    }

    protected override void OnDestroy()
    {
        _signalBus.Unsubscribe<OnLoadSignal>(OnLoadSave);		
        GameInitializer.OnGameStart -= OnGameStarted;
        _buildingsController.OnNoHq -= _gameOverController.HandleHqFallen;
        
        // Static events on Group and ExpeditionTilerTile are cleared because static fields outlive
        // this scene object.
        Group.ClearStaticEvents();
        ExpeditionTilerTile.ClearStaticEvents();

        _signalBus.Unsubscribe<OnSaveSignal>(OnSave);
        base.OnDestroy();
    }
    
    /// <summary>
    /// Looks up the saved tile coordinates in the default configuration's recommended list; a null
    /// result means the tile is not recommended.
    /// </summary>
    private bool CheckIsTileRecommended(out ConfigurationData.StartingTile recommendedTile)
    {
        GameConfig gameConfig = Configs.GetConfig<GameConfig>();
        recommendedTile = gameConfig.defaultConfigurationData.IsExistsOnRecommendedTileList(SaveHandler.SaveData.TileCoordinates);
        return recommendedTile != null;
    }
    
    /// <summary>
    /// Buildings up to MaxVolumeForFullAdapt adapt fully in the vertical style. Larger ones adapt
    /// horizontally and only partly, with progress = MaxVolumeForFullAdapt / Volume; for example, a
    /// limit of 1000 and a volume of 4000 give 0.25. The camera centers on the HQ when
    /// FirstHqAdaptedSignal fires.
    /// </summary>
    private void ChooseHqForRecommendedPlaces(ConfigurationData.StartingTile recommendedTile)
    {
        var buildingDraft = BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.AdoptBuilding).Find(x => x.Id == "bld_hq");

        _signalBus.Subscribe<FirstHqAdaptedSignal>(CenterAtBuilding);
        
        var building = _buildingsController.GetBuildingById(recommendedTile.BuildingIdForHq);
        
        if (building.Volume > _firstHqConfig.MaxVolumeForFullAdapt)
        {
            // Horizontal adaptation runs along the longer side of the building's bounding box; for
            // example, a 30 by 12 box gives a length of 30.
            Rect buildingRect = building.RawBuilding.AABB;
            float buildingLength = Mathf.Max(buildingRect.width, buildingRect.height);
            building.BuildingMaterialChanger.SetAdaptationStyle(AdaptationStyle.Horizontal);
            building.BuildingMaterialChanger.SetLength(buildingLength);
            
            float progress = _firstHqConfig.MaxVolumeForFullAdapt / building.Volume;
            
            building.AdaptImmediately(buildingDraft, AdaptationStyle.Horizontal, progress);
            return;
        }
        
        building.AdaptImmediately(buildingDraft, AdaptationStyle.Vertical, 1);
    }

    private void CenterAtBuilding(FirstHqAdaptedSignal signal)
    {
        GameCamera.Active.SetInitialPosition(signal.Hq.transform.position.ToVector3XZ());
    }
    
    private void SetTimer()
    {
        // The clock starts from the saved time data and from the geo coordinate of the world
        // origin.
        timer.Init(SaveHandler.SaveData.TimeData, _map.GetGeoCoordinate(Vector3.zero));
    }

    /// <summary>
    /// A group whose timer reaches its rate runs once per frame and keeps the surplus. For example,
    /// TickRate 0.1 with a 0.25 s frame runs once and leaves 0.15, so it runs again the next frame.
    /// A rate of zero or less runs every frame. Within a group, the calls go in the listed order.
    /// </summary>
    public void Update()
    {
        // Nothing ticks while the scene is quitting or switching.
        if (IsSceneQuittingOrSwitching())
            return;

        TickTimer += Time.deltaTime;
        TickTimer1 += Time.deltaTime;
        TickTimer2 += Time.deltaTime;
        TickTimer3 += Time.deltaTime;

        if (TickTimer >= TickRate)
        {
            timer.Update();
            _agentSimulator.CustomUpdate();
            _simulatorsController.CustomUpdate();
            TickTimer -= TickRate;
        }

        if (TickTimer1 >= TickRate1)
        {
            _workersController.CustomUpdate();
            _workController.CustomUpdate();
            _squadsController.CustomUpdate();
            _groupsController.CustomUpdate();
            TickTimer1 -= TickRate1;
        }

        if (TickTimer2 >= TickRate2)
        {
            _citizensController.CustomUpdate();
            TickTimer2 -= TickRate2;
        }

        if (TickTimer3 >= TickRate3)
        {
            _immigrantsSpawner.CustomUpdate();
            _moodController.CustomUpdate();
            _achievementsManager.CustomUpdate();
            _militaryBackupController.CustomUpdate();
            TickTimer3 -= TickRate3;
        }
    }

    [UsedImplicitly]
    public bool ShowGameSummaryPanelAfterCall()
    {
        _gameOverController.ShowGameSummaryPanelAfterCall();
        return true;
    }

    /// <summary>
    /// Pauses the UI layer through the pause controller, unlike PauseGame, which pauses gameplay.
    /// </summary>
    public bool PauseGameAndAnyInteractions()
    {
        _pauseController.PauseUI();
        return true;
    }

    public bool UnpauseGameAndAnyInteractions()
    {
        _pauseController.UnpauseUI();
        return true;
    }

    [UsedImplicitly]
    public bool PauseGame()
    {
        _pauseController.PauseGameplay();
        _timeSpeedSetter.BlockTimeChanging();
        return true;
    }

    [UsedImplicitly]
    public bool UnpauseGame()
    {
        _pauseController.UnpauseGameplay();
        return true;
    }
    
    /// <summary>
    /// Copies three running counters from their controllers into the outgoing save data, then hands
    /// it the current SaveHandler data. OnLoadSave restores the same three fields.
    /// </summary>
    private void OnSave(OnSaveSignal saveSignal)
    {
        SaveData saveData = saveSignal.SaveData;

        saveData.ImmigrantsTaken = _immigrantsController.ImmigrantsTaken;
        saveData.DeadInfected = _deadCharactersController.deadInfected;
        saveData.GatheredResources = _areaWorkController.GatheredResources;
        saveData.OnSave(SaveHandler.SaveData);
    }
    
    private void OnLoadSave() // after all objects was created
    {
        // Restores the camera position and yaw from the save, then pushes the three counters back
        // into their controllers.
        GameCamera.Active.SetInitialPosition(SaveHandler.SaveData.CameraPosition);
        GameCamera.Active.SetYAxisRotation(SaveHandler.SaveData.CameraYRotation);

        _immigrantsController.ImmigrantsTaken = SaveHandler.SaveData.ImmigrantsTaken;
        _deadCharactersController.deadInfected = SaveHandler.SaveData.DeadInfected;
        _areaWorkController.GatheredResources = SaveHandler.SaveData.GatheredResources;
    }
}
