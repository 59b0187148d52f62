using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// What the project context prefab and the scenes held, as the game's own classes named here: the
    /// player loads them, and each gets its objects built, filled, injected and woken.
    /// </summary>
    public static class Scenes
    {
        private static readonly Type[] GameTypes = typeof(Config).Assembly.GetTypes();

        // The project context held the installers of what every scene uses (configs with the objects that
        // SortedMonoInstaller binds, coroutines, popups, settings, audio mixing, languages, the store, bug
        // reports), the objects kept across scenes and the plain services of menu and game.
        private static readonly Type[] ProjectInstallers =
        {
            typeof(SortedMonoInstaller), typeof(CoroutineRunnerInstaller), typeof(DecisionPopupInstaller),
            typeof(SettingsApplierInstaller), typeof(VCAInstaller), typeof(LEManagerInstaller), typeof(StoresInstaller),
            typeof(Utilities.BugDetector.BugReporterInstaller),
        };
        private static readonly Type[] ProjectObjects =
        {
            typeof(Controllers.VideoController), typeof(UI.LoadingScreenCanvas), typeof(SubtitlesController),
            typeof(MenuMusicComponent), typeof(AnalyticsHandler),
            typeof(Analytics.UIAnalyticsSender), typeof(Opencoding.CommandHandlerSystem.DebugConsoleController),
            typeof(GlobalConsoleCommandHandler),
            typeof(UITools.FontReplacer),
        };
        private static readonly Type[] ProjectServices =
        {
            typeof(GameCustomization.GameCustomize), typeof(GameInput.KeyboardControllersManager),
            typeof(SaveValidator), typeof(MapOperator.Runtime.Data.BiomesController), typeof(GameCustomization.Emblem.EmblemMaterial),
        };
        // Assets the contexts bound that no installer of the game binds: the map's building style.
        private static readonly Type[] ProjectAssets = { typeof(MapEssentials.MapObjects.Modifiers.BuildingStyle) };
        // What the game loads from its Resources folder, by path.
        private static readonly Dictionary<string, Type> ResourceAssets = new Dictionary<string, Type>
        {
            ["TimesOfDay"] = typeof(TimesOfDayContainer),
            ["TransmissionImportList"] = typeof(StringListScriptableObject),
        };
        // What the game loads through Addressables, by key: the transmission log's background sound, the vehicles' doors and engine.
        private static readonly Dictionary<string, Type> AddressableAssets = new Dictionary<string, Type>
        {
            ["transmission_background"] = typeof(AudioClip),
            ["vehicle_door_open"] = typeof(AudioClip), ["vehicle_door_close"] = typeof(AudioClip), ["vehicle_engine_startup"] = typeof(AudioClip),
        };

        // A main menu button swaps its sprites as the pointer enters, leaves and presses it.
        private static readonly Type[] MenuButton = { typeof(UI.EscMenu.MenuButton), typeof(UI.MenuButtonSpriteChanger) };

        /// <summary>
        /// What the prefabs that serialized fields name carried, by the field's class and name: the first component
        /// is the one the field holds (a GameObject field's prefab is found by it), the others sit beside it.
        /// </summary>
        public static readonly Dictionary<string, Type[]> PrefabComponents = new Dictionary<string, Type[]>
        {
            ["MenuCanvas.continueGameBtn"] = MenuButton, ["MenuCanvas.newGameBtn"] = MenuButton, ["MenuCanvas.bugReportBtn"] = MenuButton,
            ["MenuCanvas.loadGameBtn"] = MenuButton, ["MenuCanvas.settingsBtn"] = MenuButton, ["MenuCanvas.extrasBtn"] = MenuButton,
            ["MenuCanvas.exitBtn"] = MenuButton, ["MenuCanvas.creditsBtn"] = MenuButton,
            ["GameInstaller.colorSwitcherPrefab"] = new[] { typeof(ColorSwitcher) },
            ["GameInstaller.lightControllerPrefab"] = new[] { typeof(LightController) },
            ["LightController.godRay"] = new[] { typeof(ParticleSystem) },
            ["GameInstaller.mapViewModesPrefab"] = new[] { typeof(Controllers.MapViewModesController) },
            ["GameInstaller.poiControllerPrefab"] = new[] { typeof(Gameplay.ObjectOnMap.POI.PoiController) },
            ["GameInstaller.fogOfWarControllerPrefab"] = new[] { typeof(Controllers.FogOfWarController) },
            ["GameInstaller.canvasManagerPrefab"] = new[] { typeof(UI.GameplayUiManager) },
            ["GameInstaller.eventsSystemController"] = new[] { typeof(EventsSystem.EventsSystemController), typeof(EventsSystem.MarkersController) },
            ["GameInstaller._expedition"] = new[] { typeof(Expedition.ExpeditionView), typeof(Expedition.ExpeditionTilesInteraction),
                typeof(Expedition.ExpeditionPoiIconsManager), typeof(MapOperator.Runtime.TileSelector.TileLayers), typeof(Canvas),
                typeof(CanvasGroup), typeof(UnityEngine.UI.GraphicRaycaster), typeof(Expedition.Markers.ExpeditionFog),
                typeof(Expedition.Markers.ExpeditionMarkerController), typeof(Expedition.Markers.MarkersManager) },
            ["ExpeditionMarkerController.canvas"] = new[] { typeof(RectTransform) },
            ["AreaWorkOptionsPanel._areaWorkGatherButtons"] = new[] { typeof(UI.AreaWork.AreaWorkGatherButton) },
            ["AreaWorkMenuView.areaWork"] = new[] { typeof(UnityEngine.UI.Button), typeof(UI.AreaWork.AreaWorkButton) },
            ["BuildingMenuView.showWindowBtnPrefab"] = new[] { typeof(UnityEngine.UI.Button), typeof(BuildingButton) },
            ["BuildingMenuView.actionWindowPrefab"] = new[] { typeof(CanvasGroup) },
            ["BuildingMenuView.expandingActionWindowPrefab"] = new[] { typeof(UI.ExpandingBuildingWindow), typeof(CanvasGroup) },
            ["BuildingMenuView.resizedMainHeader"] = new[] { typeof(UnityEngine.UI.Button), typeof(CanvasGroup) },
            ["BuildingMenuView.expandActionBtnPrefab"] = new[] { typeof(UI.ExpandingButtonWithIcon) },
            ["CharacterDraft.Prefab"] = new[] { typeof(Gameplay.Units.Characters.Character), typeof(Gameplay.Units.Movements.Movement) },
            ["Character._animationController"] = new[] { typeof(UnityAnimationCharacterController) },
            ["PointersInstaller.HumanPointer"] = new[] { typeof(Gameplay.Units.Icons.HumanPointer), typeof(Gameplay.Units.Enemy.DelayedPointerShower) },
            ["PointersInstaller.VehiclePointer"] = new[] { typeof(Gameplay.Units.Icons.VehiclePointer), typeof(Gameplay.Units.Enemy.DelayedPointerShower) },
            ["PointersInstaller.InfectedPointer"] = new[] { typeof(Gameplay.Units.Icons.InfectedPointer), typeof(Gameplay.Units.Enemy.DelayedPointerShower) },
            ["PointersInstaller.SwarmPointer"] = new[] { typeof(Gameplay.Units.Icons.InfectedPointer), typeof(Gameplay.Units.Enemy.DelayedPointerShower) },
            ["Pointer._animator"] = new[] { typeof(Gameplay.Units.Icons.Animations.EmptyPointerAnimator) },
            ["GroupsConfig.Prefab"] = new[] { typeof(Gameplay.Units.Group), typeof(Gameplay.Units.Movements.GroupMovement),
                typeof(Utilities.Physic.DynamicTriggerInvoker) },
            ["Group._detector"] = new[] { typeof(Gameplay.CollisionDetections.CollisionDetector), typeof(Utilities.Physic.DynamicTrigger) },
            ["GroupsConfig.VirtualGroupPrefab"] = new[] { typeof(Gameplay.Units.Virtual.VirtualGroup), typeof(Gameplay.Units.Movements.ExpeditionMovement) },
            ["GroupSpawningConfig.VirtualGroupPrefab"] = new[] { typeof(Gameplay.Units.Virtual.VirtualGroup), typeof(Gameplay.Units.Movements.ExpeditionMovement) },
            ["GroupSpawningConfig.SwarmPrefab"] = new[] { typeof(Gameplay.Units.Swarms.Swarm), typeof(Gameplay.Units.Movements.ExpeditionMovement) },
            ["VehicleDraft.prefab"] = new[] { typeof(Gameplay.Vehicles.Vehicle), typeof(Gameplay.Units.Movements.Movement),
                typeof(Utilities.Physic.DynamicTriggerInvoker) },
            ["Vehicle._entrances"] = new[] { typeof(Transform) },
            ["AIManager._behaviorTree"] = new[] { typeof(BehaviorDesigner.Runtime.BehaviorTree) },
            ["MapIconsInstaller._structureIconPrefab"] = new[] { typeof(UI.MapIcons.StructureIcon) },
            ["MapIconsInstaller._resourceIconPrefab"] = new[] { typeof(UI.MapIcons.ResourceIcon) },
            ["PoiGeneratorConfig.PoiMapIconPrefab"] = new[] { typeof(UI.MapIcons.PoiMapIcon), typeof(UnityEngine.Rendering.SortingGroup),
                typeof(PoiIconExpeditonViewChanger) },
            ["SuggestedPanelController.labelPrefab"] = new[] { typeof(SuggestedLabel), typeof(UITools.EventTriggerComponent) },
            ["TransmissionCanvas.dialogueCloudAnimator"] = new[] { typeof(DialogueCloudPortraitAnimator) },
            ["TransmissionCanvasAnimator.dialogueCloudAnimator"] = new[] { typeof(DialogueCloudPortraitAnimator) },
            ["TransmissionGlitchAnimation.glitchEffect"] = new[] { typeof(GlitchEffect), typeof(UnityEngine.Video.VideoPlayer), typeof(UnityEngine.UI.RawImage) },
            ["ResourcePanel.dragCaller"] = new[] { typeof(UI.InfoPanels.NestedUIElements.ResourceDragCaller) },
            ["ResourcePanelGroupController.groupParent"] = new[] { typeof(RectTransform), typeof(UnityEngine.UI.VerticalLayoutGroup) },
            ["SoldierPanel.dragCaller"] = new[] { typeof(UI.InfoPanels.NestedUIElements.SquadMemberDragCaller) },
            ["SoldierPanel.face"] = new[] { typeof(UnityEngine.UI.Image), typeof(UI.InfoPanels.SquadPanelScripts.SquadMemberFace) },
            ["ResourceDragCaller.dragReactor"] = new[] { typeof(UI.InfoPanels.NestedUIElements.ResourceDragReactor) },
            ["SquadMemberDragCaller.dragReactor"] = new[] { typeof(UI.InfoPanels.NestedUIElements.SquadMemberDragReactor) },
            ["StancesPresenter.switchers"] = new[] { typeof(UI.Buttons.StancesSwitcher) },
            ["BugReporterInstaller._bugReportWindow"] = new[] { typeof(BugReportWindow), typeof(Canvas) },
            ["GameInstaller.escapeMenuCanvas"] = new[] { typeof(UI.EscMenuCanvas), typeof(UI.EscMenu.MenuPanelsHandler) },
            ["GameInstaller.mapIssueSelectionPopup"] = new[] { typeof(MapIssuePopupController), typeof(Canvas) },
            ["SettingsWindow.languageController"] = new[] { typeof(LanguageSelectionView) },
            ["SaveUIConfig.loadPanelElement"] = new[] { typeof(LoadPanelElement), typeof(UnityEngine.UI.Toggle) },
            ["SaveUIConfig.savePanelElement"] = new[] { typeof(SavePanelElement), typeof(UnityEngine.UI.Toggle) },
            ["PathLinesInstaller.prefab"] = new[] { typeof(Navigation.Paths.PathLine), typeof(LineRenderer) },
            ["TimePanelView.clockPrefab"] = new[] { typeof(ClockUI) },
            ["TilesGridController.tileSelectorPref"] = new[] { typeof(MapTiler.TileSelector), typeof(MapTiler.TileSelectorAudioPlayer) },
            ["TilesGridController.tileHQMarker"] = new[] { typeof(RectTransform), typeof(MapTiler.HQMarker) },
            ["MoreSettingsButton.moreSettingsPanel"] = new[] { typeof(GameCustomization.MoreSettings) },
            ["SteamButtonAnimation.followButtonContainer"] = new[] { typeof(UnityEngine.UI.Image) },
            ["AdaptConfig.emblemPrefab"] = new[] { typeof(GameEmblem), typeof(MeshRenderer) },
            ["UIEmblem.graphic"] = new[] { typeof(UnityEngine.UI.Image) },
            ["ClockUI.tooltipTriggerUI"] = new[] { typeof(UI.Tooltips.TooltipTriggerUI), typeof(UITools.EventTriggerComponent) },
            ["InfoPanelHeader.nextPanelBtn"] = new[] { typeof(UnityEngine.UI.Button), typeof(UI.Tooltips.TooltipTriggerUI) },
            ["InfoPanelHeader.previousPanelBtn"] = new[] { typeof(UnityEngine.UI.Button), typeof(UI.Tooltips.TooltipTriggerUI) },
            ["InfoPanelHeader.helpBtn"] = new[] { typeof(UnityEngine.UI.Button), typeof(UI.Tooltips.TooltipTriggerUI) },
            ["SquadPanelInfo.leaveVehicleTooltipTrigger"] = new[] { typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["SquadPanelInfo.leaveTooltipTrigger"] = new[] { typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["Wall.structureApperance"] = new[] { typeof(Gameplay.Rebuilding.Walls.WallAppearance) },
            ["Gate.structureApperance"] = new[] { typeof(Gameplay.Rebuilding.Gates.GateAppearances) },
            ["GateAppearances._constructionRenderers"] = new[] { typeof(MeshRenderer) },
            ["Tower._collider"] = new[] { typeof(BoxCollider) },
            ["InfoPanelFooter.buttonPrefab"] = new[] { typeof(UI.InfoPanels.ActionButton), typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["InfoPanelFooter.deconstructionButtonPrefab"] = new[] { typeof(UI.InfoPanels.ActionButton), typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["InfoPanelFooter.repairButtonPrefab"] = new[] { typeof(UI.InfoPanels.ActionButton), typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["InfoPanelFooter.deadaptationButtonPrefab"] = new[] { typeof(UI.InfoPanels.ActionButton), typeof(UI.Tooltips.TooltipTriggerUI), typeof(UnityEngine.UI.Button) },
            ["GameInstaller._farmlandPrefab"] = new[] { typeof(Gameplay.Rebuilding.Farmlands.Farmland), typeof(Zenject.GameObjectContext),
                typeof(Gameplay.Rebuilding.Farmlands.FarmlandInstaller), typeof(Gameplay.Rebuilding.Farmlands.FarmlandAppearance) },
            ["GameplayUiManager.topBackgroundUIPrefab"] = new[] { typeof(TopBackgroundCanvas) },
            ["LoadingScreenCanvas.tipsChanger"] = new[] { typeof(UI.LoadingTipsChanger), typeof(UI.LoadingTipsButtons) },
            ["TransmissionCanvas.radioButton"] = new[] { typeof(RadioBtnText) },
            ["WeatherController.rain"] = new[] { typeof(Controllers.Weather.RainController) },
            ["InfoPanelController.panelsParent"] = new[] { typeof(UI.InfoPanels.InfoPanelsCanvas) },
        };

        /// <summary>Parts a prefab held under its component's object that no field names, found by the code among its children: the map report's four issue toggles.</summary>
        public static readonly Dictionary<Type, Type[][]> PrefabChildren = new Dictionary<Type, Type[][]>
        {
            [typeof(MapIssueReportWindow)] = Enumerable.Repeat(new[] { typeof(UnityEngine.UI.Toggle), typeof(ToggleValueChangeCallback) }, 4).ToArray(),
        };

        /// <summary>The layers of prefabs whose own object carries their box collider, by their class: a wall's and a gate's, which placing looks for by layer, and a rubble heap's, which the area-work box looks for.</summary>
        public static readonly Dictionary<Type, string> PrefabLayers = new Dictionary<Type, string>
        {
            [typeof(Gameplay.Rebuilding.Walls.Wall)] = "Wall", [typeof(Gameplay.Rebuilding.Gates.Gate)] = "Gate", [typeof(Debris)] = "Obstacle",
        };

        /// <summary>The players of a control's click sounds, by the control they sit beside.</summary>
        public static readonly Dictionary<Type, Type> ControlSounds = new Dictionary<Type, Type>
        {
            [typeof(UI.EscMenu.MenuButton)] = typeof(Audio.StaticAudioMenuButtonPlayer),
            [typeof(InteractableButton)] = typeof(Audio.StaticAudioInteractableButtonPlayer),
            [typeof(UnityEngine.UI.Toggle)] = typeof(Audio.StaticAudioTogglePlayer),
            [typeof(UnityEngine.UI.Slider)] = typeof(Audio.StaticAudioSliderPlayer),
            [typeof(TMPro.TMP_Dropdown)] = typeof(Audio.StaticAudioDropdownPlayer),
        };

        /// <summary>The game components a prefab carried beside the one it is named by: an antenna is a tower's.</summary>
        public static readonly Dictionary<Type, Type[]> CarriedBeside = new Dictionary<Type, Type[]>
        {
            [typeof(Gameplay.Rebuilding.Towers.Antenna)] = new[] { typeof(Gameplay.Rebuilding.Towers.Tower) },
        };

        /// <summary>Fields, by class and name, that hold a prefab though their name doesn't say so.</summary>
        public static readonly HashSet<string> PrefabReferences = new HashSet<string> { "TilesGridController.tileSelectorPref", "TilesGridController.tileHQMarker" };

        /// <summary>Fields that only ever name a component above their object, or one the game sets itself (the wall a gate is placed on), by class and name: left empty where there is none.</summary>
        public static readonly HashSet<string> ReferencesAbove = new HashSet<string> { "Billboard._relatedResourceIcon", "PathFollower._character", "GroupAudioChatter.group",
            "Movement._character", "Gate.PlacedOnWall" };

        /// <summary>Installers' fields, by class and name, that hold a live object of their scene or context, not an asset.</summary>
        public static readonly HashSet<string> LiveReferences = new HashSet<string>
        {
            "BugReporterInstaller._bugReportWindow", "BugReporterInstaller._bugDetector", "GameInstaller.escapeMenuCanvas",
            "AchievementsInstaller.achievementsManager", "TransmissionPanelInstaller._dialoguePanel",
        };

        /// <summary>Lists, by class and field, that the prefab filled with the parts beside their object: a trigger's listeners.</summary>
        public static readonly HashSet<string> PartsBeside = new HashSet<string> { "DynamicTrigger.listeners" };

        /// <summary>A part's fields, by class and name, that hold its owner's control, by the owner's class and field.</summary>
        public static readonly Dictionary<string, string> OwnersParts = new Dictionary<string, string>
        {
            ["LanguageSelectionView.applyButton"] = "SettingsWindow.applyButton", ["LanguageSelectionView.resetButton"] = "SettingsWindow.resetButton",
            ["LanguageSelectionView.backButton"] = "SettingsWindow.backButton",
        };

        /// <summary>The tags of parts, by class and field, that the code finds by their tag: the fog of war's edge.</summary>
        public static readonly Dictionary<string, string> TaggedParts = new Dictionary<string, string> { ["FogOfWarController._fogEdgeMeshObj"] = "FogOfWar" };

        /// <summary>Parts, by class and field, that sit in a holder of their own under their owner, which the code shows and hides: a marker's progress bar.</summary>
        public static readonly HashSet<string> HeldParts = new HashSet<string> { "HumanPointer.progressBar" };

        /// <summary>Containers, by class and field, whose first child is a heading of their own before what the game adds, with its text: the credits' heading.</summary>
        public static readonly Dictionary<string, string> HeadedContainers = new Dictionary<string, string> { ["CreditsWindow.contentParent"] = "Credits" };

        /// <summary>Parts of a prefab that it holds hidden until the game shows them, by class and field: the dragged soldier, a dropdown's template, the tile grid's start button, the mood panel, the bug report's progress.</summary>
        public static readonly HashSet<string> HiddenParts = new HashSet<string> { "DragCanvas.soldierPanel", "DropdownCloseHandler.templateCloser",
            "TilesGridController.startButton", "MoodCanvas._moodPanelParent", "BugReportWindow.progressObject" };

        /// <summary>Parts of a prefab whose component it holds disabled until the game enables it, by class and field: the map report's input warning.</summary>
        public static readonly HashSet<string> DisabledParts = new HashSet<string> { "MapIssueReportWindow.inputFieldWarning" };

        /// <summary>The scenes in build order; each object is the list of its components.</summary>
        public static void Register()
        {
            // The intro: its player, the follow check and the consent prompt are wired to the initializer; and the Steam
            // service's object, kept across scenes.
            SceneManager.RegisterScene("SplashScreen", () => Build(new[] { typeof(SplashScreenInitializer) },
                new[] { typeof(SteamManagerInitializer), typeof(Utilities.DoNotDestroyOnLoadComponent) }));
            // The publisher-follow prompt.
            SceneManager.RegisterScene("PublisherFollow", () => Build(new[] { typeof(FollowPublisherChecker) }));
            // The menu: its canvas and console commands, the earth, the city picker with its tile grid and
            // playable-tile overlay, downloaded cities and new-game settings, and the map server status; the city
            // search screen with its downloaded and suggested cities, the new-game customisation controls, and the
            // credits window with the keyboard controller that the scene's installer bound for it; the menu's panel handler,
            // the search field's controller and tip, the offer to start from the player's location, the chosen tile's report,
            // more settings, the level's background and emblems, the loading switch, the roadmap, the version title and demo
            // element that hide themselves, the version label, the follow, Discord, link and store buttons, and the UI's event system.
            // The base menu canvas takes in the top background and the back panel, whose button brings the menu back.
            SceneManager.RegisterScene("Main", () =>
            {
                RenewTileStats();
                Build(new[] { typeof(UI.EscMenu.MenuCanvas), typeof(UI.EscMenu.MenuPanelsHandler) },
                    new[] { typeof(BaseMenuCanvas) }, new[] { typeof(TopBackgroundCanvas) }, new[] { typeof(UI.EscMenu.BackPanelCanvas) },
                    new[] { typeof(Commands.MenuConsoleCommandsHandler) }, new[] { typeof(Gameplay.ServerConnection) },
                    new[] { typeof(Earth.EarthManager) }, new[] { typeof(TilesGridController), typeof(MapTiler.TilerPlayableTilesController) },
                    new[] { typeof(CitiesManager) }, new[] { typeof(MapSelector.DownloadedCitiesController) },
                    new[] { typeof(GameCustomization.GameCustomizeController) }, new[] { typeof(FreeGamePanel) },
                    new[] { typeof(UITools.CityFinderView), typeof(Menu.CityFinder.CityFinderController) }, new[] { typeof(MapSelector.DownloadedCitiesPanel) },
                    new[] { typeof(SuggestedPanelController) }, new[] { typeof(GameCustomization.DifficultyLevel), typeof(GameCustomization.LevelBackground) },
                    new[] { typeof(GameCustomization.NamesSettings) }, new[] { typeof(GameCustomization.StartMonthSettings) },
                    new[] { typeof(GameCustomization.StoryEvents) }, new[] { typeof(GameCustomization.TutorialEvents) },
                    new[] { typeof(GameCustomization.Emblem.Emblem) },
                    new[] { typeof(UI.CreditsWindow) }, new[] { typeof(GameInput.CreditsKeyboardController) },
                    new[] { typeof(Menu.CityFinder.CityFinderTip) }, new[] { typeof(UI.PlayFromCurrentLocation) }, new[] { typeof(TileSelectConfirmSender) },
                    new[] { typeof(GameCustomization.MoreSettings) }, new[] { typeof(GameCustomization.MoreSettingsButton) },
                    new[] { typeof(GameCustomization.LevelEmblem) }, new[] { typeof(UIEmblem) }, new[] { typeof(LoadingHandlerComponent) },
                    new[] { typeof(Roadmap.RoadmapController) }, new[] { typeof(MenuTitleVersion) }, new[] { typeof(Utilities.VersionText) },
                    new[] { typeof(UI.PrologOrDemoUIElement) },
                    new[] { typeof(SteamButtonAnimation) }, new[] { typeof(UI.MainMenu.DemoButtonsBlur) }, new[] { typeof(UI.MainMenu.JoinDiscordButton) },
                    new[] { typeof(UI.MainMenu.OpenLinkButton) }, new[] { typeof(UI.MainMenu.SteamOpenLinkButton) },
                    new[] { typeof(UnityEngine.EventSystems.EventSystem) });
            });
            // The game: its main camera, the pathfinder with its navmesh, the units' movement simulator, the dialogue panel,
            // map icons, achievements, tooltips, billboard stacks, the unit pointers' installer asset, the expedition
            // pathfinder, the path lines' installer asset, the version label, the UI's event system and, installed last as it
            // injects during its install, the game's systems from GameInstaller (which binds the map issue report window and
            // popup from their prefabs itself).
            // Before it, the buttons that centre the camera on the HQ and turn it north, a panel that blocks the camera
            // while the pointer is over it, the weather fog, and a canvas matched to the screen's aspect.
            SceneManager.RegisterScene("Game", () =>
            {
                MainCamera();
                Build(new[] { typeof(AstarPath), typeof(Navigation.SafeAstarPath), typeof(Navigation.GraphsUpdatesQueue) },
                    new[] { typeof(Gameplay.Units.Movements.AgentSimulator) },
                    new[] { typeof(TransmissionSystem.UI.TransmissionCanvas), typeof(TransmissionSystem.UI.TransmissionCanvasAnimator),
                        typeof(TransmissionSystem.TransmissionPanelInstaller) },
                    new[] { typeof(UI.MapIcons.MapIconsInstaller) }, new[] { typeof(AchievementsInstaller) },
                    new[] { typeof(UI.Tooltips.TooltipManager) }, new[] { typeof(Gameplay.Core.Icons.BillboardsInstaller) },
                    new[] { typeof(Gameplay.Units.Icons.PointersInstaller) },
                    new[] { typeof(Expedition.ExpeditionPathFinder), typeof(Expedition.Pathfinding.ExpeditionTilePathfinding) },
                    new[] { typeof(Cameras.CenterCameraHqUI) }, new[] { typeof(UI.NavigationButton) }, new[] { typeof(CameraMovementBlockerUI) },
                    new[] { typeof(Controllers.Weather.WeatherFog) },
                    new[] { typeof(Canvas), typeof(UICanvasScaleMatcher), typeof(UIPositionChangeOnRatioMatch) },
                    new[] { typeof(Navigation.Paths.PathLinesInstaller) }, new[] { typeof(Utilities.VersionText) },
                    new[] { typeof(UnityEngine.EventSystems.EventSystem) },
                    new[] { typeof(Installers.GameInstaller) });
            });
        }

        /// <summary>
        /// The game's main camera with its fog, live while the scene installs (the engine's camera and the fog
        /// need no injection to wake) and set up as the game camera before anything looks for it.
        /// </summary>
        private static void MainCamera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.SetActive(false);
            go.AddComponent<Camera>();
            go.AddComponent<VolumetricFogAndMist.VolumetricFog>();
            go.AddComponent<EnableCameraDepthInForward>();
            var camera = go.AddComponent<Cameras.GameCamera>();
            new Placeholders().Fill(camera, go.transform, false);
            go.SetActive(true);
            camera.Initialize();
        }

        /// <summary>
        /// The project context's tile stats and island check, made anew for each menu before its objects: the menu's grid
        /// downloads and checks with them, and the game takes them over (its map generation copies the stats and disposes
        /// them, its map reads the checked tiles).
        /// </summary>
        private static void RenewTileStats()
        {
            ProjectContext context = ProjectContext.Instance;
            Object.Destroy(Object.FindObjectOfType<MapTiler.TilesStatsManager>()?.gameObject);
            var stats = (MapTiler.TilesStatsManager)new Placeholders().Make(typeof(MapTiler.TilesStatsManager), true);
            context.Container.Rebind<MapTiler.TilesStatsManager>().FromInstance(Object.Instantiate(stats, context.transform));
            context.Container.Rebind<IslandAreaChecker>().AsSingle();
        }

        /// <summary>Registers every config at its defaults and runs the project context.</summary>
        public static void RunProjectContext()
        {
            var fill = new Placeholders();
            foreach (Type type in GameTypes.Where(t => typeof(Config).IsAssignableFrom(t) && !t.IsAbstract))
            {
                object config = fill.Make(type);
                Placeholders.Load(config);
                fill.Fill(config, null, true);
            }
            foreach (KeyValuePair<string, Type> resource in ResourceAssets)
            {
                Resources.Register(resource.Key, (Object)fill.Make(resource.Value));
            }
            foreach (KeyValuePair<string, Type> asset in AddressableAssets)
            {
                UnityEngine.AddressableAssets.Addressables.RegisterAsset(asset.Key, fill.Make(asset.Value));
            }
            // The text files of its Resources folder (the events system's JSON, the minimum playable version), by their
            // path without the extension.
            string resources = Path.Combine(Application.dataPath, "Resources");
            foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
            {
                Resources.Register(Path.ChangeExtension(Path.GetRelativePath(resources, file), null), new TextAsset(File.ReadAllText(file)));
            }
            ProjectContext context = ProjectContext.Instance;
            GameObject go = context.gameObject;
            go.SetActive(false);
            foreach (Type type in ProjectInstallers)
            {
                var installer = (MonoInstaller)go.AddComponent(type);
                fill.Fill(installer, go.transform, true);
                context.Installers.Add(installer);
            }
            var services = go.AddComponent<ServiceInstaller>();
            services.Services = ProjectServices;
            services.Assets = ProjectAssets.Select(t => (Object)fill.Make(t)).ToArray();
            context.Installers.Add(services);
            var sorted = go.GetComponent<SortedMonoInstaller>();
            typeof(SortedMonoInstaller).GetField("monoBehaviourPrefabs", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(sorted, ProjectObjects.Select(t => (MonoBehaviour)fill.Make(t, true)).ToArray());
            sorted.AddZenjectBinding(go.transform);
            // The project context's installers already send to the map server.
            Guard(Program.StartMapServer);
            Guard(context.Run);
            go.SetActive(true);
        }

        private static void Build(params Type[][] objects)
        {
            var fill = new Placeholders();
            var roots = new List<GameObject>();
            var made = new List<Component>();
            var services = new List<Type>();
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            // Objects wake once injected, before the installers' own post-resolve steps, and are left as they set
            // themselves then; if the install fails, they wake after it.
            context.PostResolve += () =>
            {
                roots.ForEach(root => root.SetActive(true));
                roots.Clear();
            };
            foreach (Type[] types in objects)
            {
                var components = new List<Component>();
                GameObject go = null;
                foreach (Type type in types)
                {
                    if (typeof(ScriptableObjectInstaller).IsAssignableFrom(type))
                    {
                        context.ScriptableObjectInstallers.Add((ScriptableObjectInstaller)fill.Make(type));
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(type))
                    {
                        services.Add(type);
                        continue;
                    }
                    if (go == null)
                    {
                        go = new GameObject(type.Name);
                        // As on a placeholder, the RectTransform serves a UI object and a plain one alike.
                        go.AddComponent<RectTransform>();
                        go.SetActive(false);
                        roots.Add(go);
                    }
                    Component component = go.AddComponent(type);
                    // A scene object has its type's data too, where there is some.
                    Placeholders.Load(component);
                    fill.Own(component);
                    made.Add(component);
                    components.Add(component);
                    if (component is MonoInstaller installer)
                    {
                        context.Installers.Add(installer);
                        MethodInfo post = type.GetMethod("OnPostResolver");
                        if (post != null)
                        {
                            context.PostResolve += () => post.Invoke(installer, null);
                        }
                    }
                }
                // An object that carries an installer is bound by that installer, not by a ZenjectBinding.
                if (go != null && !components.Any(c => c is MonoInstaller))
                {
                    go.AddComponent<ZenjectBinding>().Components = components.ToArray();
                }
            }
            // A plain service the scene context's installer bound, one instance with its interfaces.
            var installed = context.gameObject.AddComponent<ServiceInstaller>();
            installed.Services = services.ToArray();
            context.Installers.Add(installed);
            // Filled once all are there, so a reference to one of the scene's objects finds it.
            made.ForEach(component => fill.Fill(component, component.transform, component is MonoInstaller));
            // An object with nothing to inject is live while the scene installs, as scene objects are, so it can be found.
            roots.Where(root => !root.GetComponents<MonoBehaviour>().Any(c => c is MonoInstaller || Injected(c.GetType())))
                .ToList().ForEach(root => root.SetActive(true));
            Guard(context.Run);
            roots.ForEach(root => root.SetActive(true));
        }

        private static bool Injected(Type type)
        {
            InjectTypeInfo info = InjectTypeInfo.Get(type);
            return info.Members.Count > 0 || info.Methods.Count > 0;
        }

        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }
}
