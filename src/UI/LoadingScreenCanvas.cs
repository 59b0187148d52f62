/*
 * Runs the singleton loading screen. Show activates it, plays menu music and starts tip and
 * background cycling. Generators report through UpdateProgress, and each frame Update writes a
 * localized stage label with a percentage and fills the progress bar. Hide deactivates the screen
 * one frame later. PlayIntro blocks camera input and stops the menu music, then either unblocks at
 * once or plays the intro video with subtitles and unblocks when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cameras;
using Controllers;
using Core;
using GameCustomization;
using Language;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Elevation;
using MapOperator.Runtime.Generators.GraphicTiles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Generators.Terrains;
using MapOperator.Runtime.Generators.TileStats;
using MapOperator.Runtime.Generators.Trees;
using MapOperator.Runtime.Generators.Vehicles;
using MapOperator.Runtime.Generators.Weather;
using MapOperator.Runtime.Loaders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI
{
    public class LoadingScreenCanvas : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI progressText;
        [SerializeField] private Image progressBar;
        [SerializeField] private GameObject loadingScreenCanvasGameObject;
        [SerializeField] private LoadingTipsChanger tipsChanger;
        [SerializeField] private LoadingBackgroundScreenChanger backgroundScreenChanger;
        
        /// <summary>
        /// The first instance to wake keeps this slot; later ones destroy their own GameObject.
        /// </summary>
        private static LoadingScreenCanvas _instance;
        private float _progress;

        public static LoadingScreenCanvas Instance => _instance;

        [Inject] private VideoController _videoController;
        [Inject] private SubtitlesController _subtitlesController;
        [Inject] private MenuMusicComponent _menuMusicComponent;
        [Inject] private GameCustomize _gameCustomize;
        
        /// <summary>
        /// Set true by MarkIntroToBeSkipped, or by PlayIntro when tutorial and story events are
        /// both off; nothing here sets it back to false.
        /// </summary>
        private bool _skipIntro;

        /// <summary>
        /// Generator whose type chooses the stage label and whose Progress fills the percentage in
        /// the text.
        /// </summary>
        MapOperator.Runtime.Generators.Interfaces.Generator _runningGenerator;

        /// <summary>
        /// Localization keys passed to LEManager.Get to look up each stage's label.
        /// </summary>
        private const string TilesStatsLmKey = "Code.Progress.TileStats";
        private const string OsmWallsLmKey = "Code.Progress.OsmWalls";
        private const string BuildingsMeshesLmKey = "Code.Progress.BuildingMeshes";
        private const string BuildingsAdditionLmKey = "Code.Progress.BuildingAddition";
        private const string BuildingsLmKey = "Code.Progress.Building";
        private const string TilesLmKey = "Code.Progress.Tiles";
        private const string LandsMeshesLmKey = "Code.Progress.LandsMeshes";
        private const string NavigationLmKey = "Code.Progress.Navigation";
        private const string RoadsLmKey = "Code.Progress.Roads";
        private const string TreesLmKey = "Code.Progress.Trees";
        private const string InstantiatingLmKey = "Code.Progress.Instantiating";
        private const string DefaultLmKey = "Code.Progress.Default";
        private const string DebrisLmKey = "Code.Progress.Debris";
        private const string RemoveOverlappingBuildings = "Code.Progress.OverlapingBuildings";
        private const string FillingCollisionGrid = "Code.Progress.CollisionGrid";
        private const string CrossingLmKey = "Code.Progress.Crossing";
        private const string DrivewaysLmKey = "Code.Progress.Driveways";
        private const string NavigationTagsLmKey = "Code.Progress.NavigationTags";
        private const string TunnelsLmKey = "Code.Progress.Tunnels";
        private const string OsmPointsLmKey = "Code.Progress.OsmPointsGenerating";
        private const string PoiLmKey = "Code.Progress.Poi";
        private const string StreetNamesLmKey = "Code.Progress.StreetNames";
        private const string GrassLmKey = "Code.Progress.Grass";
        private const string TracksLmKey = "Code.Progress.Tracks";
        private const string VehiclesLmKey = "Code.Progress.Vehicles";
        private const string WeatherLmKey = "Code.Progress.Weather";
        private const string OsmPointsLoadingLmKey = "Code.Progress.OsmPointsLoading";
        private const string MapLoadProgressLmKey = "Code.Progress.MapDataDownload";
        
        #region Unity methods
        private void Awake()
        {
            if (_instance == null)
                _instance = this;
            else
                Destroy(gameObject);

            // The canvas starts hidden until Show. The background preload started next runs on the
            // global runner, so hiding does not stop it.
            gameObject.SetActive(false);
            backgroundScreenChanger.Initialize();
            LEManager.OnLanguageChanged += HandleLanguageChanged;
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= HandleLanguageChanged;
        }
        #endregion

        #region Loading State
        public void Show()
        {
            // Show does nothing if the screen is already active, so music and cycling are not
            // restarted.
            if (gameObject.activeSelf)
                return;

            _menuMusicComponent.PlayMenuMusic();
            gameObject.SetActive(true);
            loadingScreenCanvasGameObject.SetActive(true);
            OnStartLoading();
        }

        public void Hide()
        {
            if (gameObject.activeSelf == false)
                return;

            StartCoroutine(HideCoroutine());
        }

        private IEnumerator HideCoroutine()
        {
            // Deactivation happens on the following frame, not during the Hide call.
            yield return null;
            HideImmediately();
        }

        private void HideImmediately()
        {
            if (!gameObject.activeSelf)
                return;
            // Tip and background cycling stop before the object is deactivated.
            tipsChanger.StopTipChanging();
            backgroundScreenChanger.StopScreenChanging();

            gameObject.SetActive(false);
            // Resets the bar value so the next Show starts from empty.
            _progress = 0;
        }

        public void UpdateProgress(Generator generator, float progress)
        {
            // The incoming generator replaces the stored one only when it is null, when nothing is
            // stored, when the stored one is done, or when the stored one is MapLoadProgress.
            // Otherwise a running generator keeps its label: while buildings are still running, a
            // weather report leaves the buildings label in place.
            if (generator is null ||
                _runningGenerator is null ||
                _runningGenerator.IsDone == true ||
                _runningGenerator is not null and MapLoadProgress)
            {
                _runningGenerator = generator;
            }
            
            // The bar value is taken from every report, even when the label generator is kept.
            _progress = progress;
        }

        private void Update()
        {
            // Runs only while the object is active; text and fill are rewritten every frame.
            progressText.text = GetProgressText();
            progressBar.fillAmount = _progress;
        }

        private string GetProgressText()
        {
            // With no generator stored, the label is empty.
            if (_runningGenerator is null)
                return string.Empty;

            Generator runningGenerator = _runningGenerator;

            // Picks a label key by generator type. BuildingsGenerator is further split by its
            // ProgressDescription text, and unmatched types fall back to the default key.
            return runningGenerator switch
            {
                MapLoadProgress => GetProgressText(LEManager.Get(MapLoadProgressLmKey)),
                MapEssentials.Generators.BridgeNavMesh => GetProgressText(LEManager.Get(NavigationLmKey)),
                DebrisGenerator => GetProgressText(LEManager.Get(DebrisLmKey)),
                MapEssentials.Generators.ExpeditionTilesGenerator => GetProgressText(LEManager.Get(TilesStatsLmKey)),
                MapEssentials.Generators.OsmWallsGenerator => GetProgressText(LEManager.Get(OsmWallsLmKey)),
                MapEssentials.Generators.RemoveInvalidWallsAndOverlappingWallsBuildings =>
                    GetProgressText(LEManager.Get(RemoveOverlappingBuildings)),
                BuildingsGenerator => _runningGenerator.ProgressDescription switch
                {
                    "Meshes" => GetProgressText(LEManager.Get(BuildingsMeshesLmKey)),
                    "Addition" => GetProgressText(LEManager.Get(BuildingsAdditionLmKey)),
                    _ => GetProgressText(LEManager.Get(BuildingsLmKey))
                },
                CrossingGenerator => GetProgressText(LEManager.Get(CrossingLmKey)),
                DrivewaysGenerator => GetProgressText(LEManager.Get(DrivewaysLmKey)),
                GraphicTilesGenerator or ElevationTilesGenerator => GetProgressText(LEManager.Get(TilesLmKey)),
                LandsGenerator or LandsDataGenerator => GetProgressText(LEManager.Get(LandsMeshesLmKey)),
                NavigationGenerator => GetProgressText(LEManager.Get(NavigationLmKey)),
                NavigationTagsGenerator => GetProgressText(LEManager.Get(NavigationTagsLmKey)),
                RoadsGraphGenerator => GetProgressText(LEManager.Get(RoadsLmKey)),
                TunnelsGenerator => GetProgressText(LEManager.Get(TunnelsLmKey)),
                OsmPointOnOsmAreaGenerator => GetProgressText(LEManager.Get(OsmPointsLmKey)),
                PoisDataGenerator => GetProgressText(LEManager.Get(PoiLmKey)),
                StreetNamesGenerator => GetProgressText(LEManager.Get(StreetNamesLmKey)),
                GrassGenerator => GetProgressText(LEManager.Get(GrassLmKey)),
                TileStatsGenerator => GetProgressText(LEManager.Get(TilesStatsLmKey)),
                TracksGenerator => GetProgressText(LEManager.Get(TracksLmKey)),
                TreesGenerator => GetProgressText(LEManager.Get(TreesLmKey)),
                VehiclesGenerator => GetProgressText(LEManager.Get(VehiclesLmKey)),
                WeatherGenerator => GetProgressText(LEManager.Get(WeatherLmKey)),
                WorldObjectsGenerator => GetProgressText(LEManager.Get(InstantiatingLmKey)),
                OsmPointsObjectsLoader => GetProgressText(LEManager.Get(OsmPointsLoadingLmKey)),
                _ => GetProgressText(LEManager.Get(DefaultLmKey))
            };
        }

        private string GetProgressText(string prefix)
        {
            // The percentage comes from the stored generator's Progress, not from _progress. For
            // example, 0.5 formats as 50.00 percent, with spacing set by the current culture.
            return $"{prefix} - {_runningGenerator.Progress:P}";
        }

        public void PlayIntro(Action OnFinish)
        {
            // Camera input stays blocked until OnFinishIntro runs, on either the skip path or the
            // video callback.
            BlockCameraInput();
            
            _menuMusicComponent.DisableMenuMusic();
            
            // The screen is hidden here only when skipping was not already requested on entry, so
            // an earlier MarkIntroToBeSkipped keeps it up.
            if (gameObject.activeSelf && _skipIntro == false)
            {
                Hide();
            }

            // With both tutorial and story events disabled, the intro is skipped, and the skip
            // stays set for later calls.
            if (!_gameCustomize.TutorialEvents && !_gameCustomize.StoryEvents)
            {
                _skipIntro = true;
            }

            if (_skipIntro)
            {
                // Skip path: the camera is unblocked and OnFinish is invoked synchronously, before
                // PlayIntro returns.
                OnFinishIntro();
                OnFinish?.Invoke();
                return;
            }

            var videoName = "intro";

            // On the video path, unblocking and OnFinish run from the video controller's finish
            // callback.
            _videoController.Play(videoName, () =>
                {
                    OnFinishIntro();
                    OnFinish?.Invoke();
                },
                null);
            // Subtitles are bound to the same video name and player.
            _subtitlesController.RunSubtitlesToVideoPlayer(videoName, _videoController.VideoPlayer);
        }

        private void OnFinishIntro()
        {
            OnStopLoading();
        }

        #endregion

        #region Actions on loading level

        private void OnStartLoading()
        {
            tipsChanger.StartTipsShowing();
            backgroundScreenChanger.StartScreenChanging();
        }

        public void ShowWarningTip()
        {
            tipsChanger.ShowWarning();
        }
        
        /// <summary>
        /// Static, so any code can block the active camera. OnStopLoading must unblock with the
        /// same LoadingScreen reason for each blocked input.
        /// </summary>
        public static void BlockCameraInput()
        {
            GameCamera.Active.BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.BlockCameraInputMovementMouse(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.BlockCameraZoomMovement(GameCameraInput.BlockReason.LoadingScreen);
            // Edge movement is blocked without a reason argument, unlike the other inputs.
            GameCamera.Active.BlockMoveByEdge();
        }

        private void OnStopLoading()
        {
            GameCamera.Active.UnblockCameraInputMovementKeyboard(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.UnblockCameraInputMovementMouse(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.UnblockCameraZoomMovement(GameCameraInput.BlockReason.LoadingScreen);
            GameCamera.Active.UnblockMoveByEdge();
        }

        public void MarkIntroToBeSkipped()
        {
            _skipIntro = true;
        }
        #endregion

        private void HandleLanguageChanged()
        {
            // Tip text is refreshed on a language change; stage labels need no refresh because
            // Update re-reads them every frame.
            tipsChanger.UpdateAllTips();
        }
    }
}
