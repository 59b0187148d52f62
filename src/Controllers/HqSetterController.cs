/*
 * Drives the choice of the first HQ building at game start. HandleOnMapGenerated places an
 * anti-fog over a square around the central tile, tags every building with whether it may become
 * the HQ, and positions the camera. HandleGameStarted then pauses the game and either shows a
 * popup for a proposed building or lets the player pick one with the start-adapt cursor. Picks
 * from that cursor or from a horizontal partial-adapt drag lead to the confirm/deny popup.
 * Confirming adapts the building into the HQ, unpauses and restores UI, keyboard and camera, while
 * denying resets the building and returns to the cursor.
 */
using System;
using Cameras;
using Controllers.Pausing;
using Core.Configs;
using Data.Building;
using DecisionPopup;
using Expedition;
using GameInput;
using Gameplay.Buildings;
using Gameplay.MapLayers;
using Language;
using MapEssentials;
using MapEssentials.Temp;
using MapOperator.Runtime.Geography.Tiles;
using ScriptableObjectScripts.UI;
using UI;
using UI.Clock;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class HqSetterController : MonoBehaviour
    {
        public event Action SelectionCanceled;
        public bool IsSelecting { get; private set; }
        /// <summary>
        /// Instantiated once as the start anti-fog and centred on the middle tile; its current x
        /// scale is the base for resizing.
        /// </summary>
        [SerializeField] private GameObject startAntiFogPrefab = null;

        private const string SelectionHqPopupKey = "Code.selectionHq_popup";
        private const string TooSmallPopupKey = "Code.hqSelection.TooSmall";
        private const string TooBigWarningPopupKey = "Code.hqSelection.TooBigWarning";

        private const int CameraMoveTime = 1;
        /// <summary>
        /// The selectable square is 1.5 tile widths across, centred on the middle tile.
        /// </summary>
        private const float TileWidthMultiplier = 1.5f;

        private StartAdaptHqCursor _startAdaptHqCursor;
        private PauseController _pauseController;
        private Map _map;
        private Building _proposedHq;
        private BuildingsController _buildingsController;
        private TimeSpeedSetter _timeSpeedSetter;
        private PlaceableObjectDraft _hqDraft;
        private GameplayUiManager _gameplayUiManager;
        private ViewLayersController _viewLayersController;
        private KeyboardControllersManager _keyboardControllersManager;
        private HqSelectionCanvas _hqSelectionCanvas;
        private PopupButtonSettings _confirmButtonSettings;
        private PopupButtonSettings _denyButtonSettings;
        private GameObject _startAntiFog;
        /// <summary>
        /// Square in world x/z inside which buildings may become the HQ; GenerateStartAntiFog sets
        /// it and CheckCouldBeHq reads it, so generation has to run first.
        /// </summary>
        private Rect _availableArea;
        private Vector3 _centerTerrainPosition;
        private Building _selectedBuilding;
        private FirstHqConfig _firstHqConfig;
        private AdaptConfig _adaptConfig;
        private HorizontalAdaptHqCursor _horizontalAdaptHqCursor;
        private AdaptationStyle _adaptationStyle;
        /// <summary>
        /// Adaptation value of the building under selection, passed to AdaptImmediately on confirm.
        /// </summary>
        private float _currPartialValue;
        /// <summary>
        /// Reference width: SetStartAntiFogScale multiplies the prefab's scale by tileWidth / 740.
        /// </summary>
        private const float BasicTileWidth = 740f;
        /// <summary>
        /// Once set, GenerateStartAntiFog returns at once, so later calls neither add another
        /// anti-fog object nor recompute the area.
        /// </summary>
        private bool _isStartedFogGenerated;

        /// <summary>
        /// The start cursor's building pick is routed to ShowSelectionPopup, and the horizontal
        /// cursor's deselect is routed to HandleHorizontalCursorDeselect.
        /// </summary>
        [Inject]
        private void Construct(Map map, PauseController pauseController,
                BuildingsController buildingsController, TimeSpeedSetter timeSpeedSetter,
                GameplayUiManager gameplayUiManager, FirstHqConfig firstHqConfig,
                AdaptConfig adaptConfig, ViewLayersController viewLayersController,
                KeyboardControllersManager keyboardControllersManager, HqSelectionCanvas hqSelectionCanvas)
        {
            _map = map;
            _pauseController = pauseController;
            _buildingsController = buildingsController;
            _timeSpeedSetter = timeSpeedSetter;
            _gameplayUiManager = gameplayUiManager;
            _viewLayersController = viewLayersController;
            _keyboardControllersManager = keyboardControllersManager;
            _hqSelectionCanvas = hqSelectionCanvas;

            _hqDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById("bld_hq");
            _startAdaptHqCursor = new StartAdaptHqCursor();
            _startAdaptHqCursor.Init(_hqDraft, this, firstHqConfig, adaptConfig);
            _startAdaptHqCursor.OnBuildingForHqSelected += ShowSelectionPopup;
            _confirmButtonSettings = new PopupButtonSettings("Code.popup_confirm", OnSelectionConfirmed);
            _denyButtonSettings = new PopupButtonSettings("Code.popup_cancel", OnSelectionDenied);
            _firstHqConfig = firstHqConfig;
            _adaptConfig = adaptConfig;

            _horizontalAdaptHqCursor = new HorizontalAdaptHqCursor();
            _horizontalAdaptHqCursor.OnPartialCursorDeselected += HandleHorizontalCursorDeselect;
        }

        public void HandleOnMapGenerated(Building proposedHq)
        {
            // The fog step must come first: it sets _availableArea, which SetupBuildings checks
            // buildings against, and _centerTerrainPosition, which SetCameraCenterPosition uses.
            GenerateStartAntiFog();
            SetupBuildings();
            _gameplayUiManager.BlockInteractionGameplayElements();
            _viewLayersController.SetGroupLayerStatus(ViewLayerGroupId.LabelsGroup, true);
            _gameplayUiManager.HideHqSelectionUI();
            // This second call returns early because _isStartedFogGenerated is already true.
            GenerateStartAntiFog();
            GameCamera.Active.VolumetricFogPosT.enabled = false;
            // With a proposed building the camera moves to it; otherwise it is placed above the
            // map centre.
            if (proposedHq != null)
            {
                GameCamera.Active.MoveToWithTime(proposedHq.transform.position, CameraMoveTime);
                return;
            }

            SetCameraCenterPosition();
        }

        public void HandleGameStarted(Building proposedHq)
        {
            _timeSpeedSetter.BlockTimeChanging();
            _pauseController.PauseGameplay();
            _proposedHq = proposedHq;
            // Unity's object truth test: a missing or destroyed building counts as false. A
            // proposed building skips the cursor: a too-small one gets a deny-only popup, and any
            // other goes straight to confirmation with FirstHqConfig's adapt value. IsSelecting is
            // set only when no building was proposed.
            if (_proposedHq)
            {
                if (_proposedHq.IsTooSmall)
                {
                    ShowTooSmallPopup();
                    return;
                }

                _currPartialValue = _firstHqConfig.AdaptValueFor(proposedHq);
                ShowSelectionPopup(_proposedHq, _currPartialValue);
                return;
            }

            IsSelecting = true;
            PrepareAdaptHqCursor();
        }

        private void PrepareAdaptHqCursor()
        {
            // Selects the start cursor only if it is not already active.
            if (!CursorsManager.IsCursorSelected(_startAdaptHqCursor))
            {
                CursorsManager.SelectCursor(_startAdaptHqCursor, true);
            }

            _adaptationStyle = AdaptationStyle.Vertical;
        }

        public void EnableAdaptHqCursor()
        {
            // Does nothing outside cursor selection or while the expedition view is active.
            if (!IsSelecting || ExpeditionView.Active)
            {
                return;
            }

            if (!CursorsManager.IsCursorSelected(_startAdaptHqCursor))
            {
                CursorsManager.SelectCursor(_startAdaptHqCursor, true);
            }
        }

        public void DisableAdaptHqCursor()
        {
            if (!IsSelecting)
            {
                return;
            }

            // Clears the cursor only when the start cursor is the active one, leaving any other
            // cursor in place.
            if (CursorsManager.IsCursorSelected(_startAdaptHqCursor))
            {
                CursorsManager.SelectEmptyCursor();
            }
        }

        /// <summary>
        /// Only the deny button is offered, so the way out is OnSelectionDenied, which returns to
        /// the start cursor.
        /// </summary>
        private void ShowTooSmallPopup()
        {
            CursorsManager.SelectEmptyCursor();
            _pauseController.PausePopup();
            _hqSelectionCanvas.Setup(LEManager.Get(TooSmallPopupKey), _denyButtonSettings);
        }

        /// <summary>
        /// Shared by the start cursor's pick event, the proposed-HQ path and the horizontal drag.
        /// The building is outlined and the value is stored for OnSelectionConfirmed. A building at
        /// or above BigVolumeWarning gets the warning text, but with the same two buttons.
        /// </summary>
        private void ShowSelectionPopup(Building building, float adaptValue)
        {
            CursorsManager.SelectEmptyCursor();
            _pauseController.PausePopup();
            _selectedBuilding = building;
            _selectedBuilding.Outline.SetAsSelectingForHq();
            _currPartialValue = adaptValue;
            if (building.Volume >= _firstHqConfig.BigVolumeWarning)
            {
                _hqSelectionCanvas.Setup(LEManager.Get(TooBigWarningPopupKey), _confirmButtonSettings, _denyButtonSettings);
                return;
            }

            _hqSelectionCanvas.Setup(LEManager.Get(SelectionHqPopupKey), _confirmButtonSettings, _denyButtonSettings);
        }

        private void OnSelectionConfirmed()
        {
            IsSelecting = false;
            // Lifts the selection block from every building and clears their outlines, so the next
            // line restores the HQ outline on the chosen one.
            foreach (Building building in _buildingsController.Buildings)
            {
                building.UnblockSelecting();
                if (building.Outline != null)
                {
                    building.Outline.DisableOutline();
                }
            }

            _selectedBuilding.Outline.SetAsSelectingForHq();
            _pauseController.UnpausePopup();
            _pauseController.UnpauseGameplay();
            // The style is horizontal only when CanBeHorizontallyAdapted holds for the chosen
            // building, otherwise vertical.
            _adaptationStyle = CanBeHorizontallyAdapted(_selectedBuilding) ? AdaptationStyle.Horizontal : AdaptationStyle.Vertical;
            _selectedBuilding.AdaptImmediately(_hqDraft, _adaptationStyle, _currPartialValue);
            _gameplayUiManager.UnblockElements();
            CursorsManager.SelectDefaultCursor();
            GameCamera.Active.VolumetricFogPosT.enabled = true;
            // OnMoveAnimEnded runs when the camera arrives, so the anti-fog and the time-speed
            // block remain until then.
            GameCamera.Active.MoveToWithTime(_selectedBuilding.transform.position, CameraMoveTime, OnMoveAnimEnded);
            _viewLayersController.SetGroupLayerStatus(ViewLayerGroupId.LabelsGroup, false);
            // Keyboard input passes to the normal game controller.
            _keyboardControllersManager.SetKeyboardController<GameKeysController>();
            _gameplayUiManager.TryToShowElements();
            _hqSelectionCanvas.Clear();
        }

        private void OnMoveAnimEnded()
        {
            Destroy(_startAntiFog.gameObject);
            _timeSpeedSetter.UnblockTimeChanging();
        }

        private void OnSelectionDenied()
        {
            // Only the popup pause is lifted; gameplay stays paused while the player picks again.
            // The previewed building's adaptation value is reset to 0. The GenerateStartAntiFog
            // call returns early while _isStartedFogGenerated is set.
            _pauseController.UnpausePopup();
            CursorsManager.SelectCursor(_startAdaptHqCursor, true);
            if (_selectedBuilding != null)
            {
                _selectedBuilding.BuildingMaterialChanger.SetAdaptationValue(0.0f);
                if (_selectedBuilding.Outline != null)
                {
                    _selectedBuilding.Outline.DisableOutline();
                }
            }

            _selectedBuilding = null;
            _adaptationStyle = AdaptationStyle.Vertical;
            GenerateStartAntiFog();
            _hqSelectionCanvas.Clear();
        }

        private void SetupBuildings()
        {
            // Every building stays unselectable until OnSelectionConfirmed unblocks them all.
            foreach (Building building in _buildingsController.Buildings)
            {
                building.BlockSelecting();
                CheckCouldBeHq(building);
            }
        }

        private void GenerateStartAntiFog()
        {
            if (_isStartedFogGenerated)
            {
                return;
            }

            // Walks the grid with x outer and z inner, counting tiles, and takes the tile whose
            // running index equals Length / 2. For a 3×3 grid that is index 4, tile [1,1]; for a
            // 4×4 grid it is index 8, tile [2,0].
            int indexOfCentralTile = _map.TileGrid.Tiles.Length / 2;
            int currentTileIdx = 0;
            UnityTile centerUnityTile = null;
            for (int x = 0; x < _map.TileGrid.Tiles.GetLength(0); x++)
            {
                for (int z = 0; z < _map.TileGrid.Tiles.GetLength(1); z++)
                {
                    if (currentTileIdx == indexOfCentralTile)
                    {
                        centerUnityTile = _map.TileGrid.Tiles[x, z];
                    }

                    currentTileIdx++;
                }
            }

            float unityTileWidth = _map.Mapper.GetUnityTileSize(centerUnityTile.GetTsmCoordinate());
            float availableTileWidth = unityTileWidth * TileWidthMultiplier;
            _centerTerrainPosition = centerUnityTile.GetWorldPosition(unityTileWidth);
            _startAntiFog = Instantiate(startAntiFogPrefab);
            SetStartAntiFogScale(unityTileWidth);
            _startAntiFog.transform.position = _centerTerrainPosition;
            // The lower-left corner is the centre minus half the width on x and z. For example, a
            // tile width of 100 gives a width of 150, so a centre at x 0, z 0 yields a square from
            // (-75, -75) to (75, 75).
            Vector2 firstPoint = new Vector2(_centerTerrainPosition.x - availableTileWidth / 2,
                    _centerTerrainPosition.z - availableTileWidth / 2);
            _availableArea = new Rect(firstPoint, Vector2.one * availableTileWidth);
            _isStartedFogGenerated = true;
        }

        private void SetCameraCenterPosition()
        {
            // The camera starts over the map centre at its maximum Y distance.
            float maxY = Cameras.GameCamera.Active.GameCameraParameters.MaxYDistance;
            GameCamera.Active.SetInitialPosition(new Vector3(
                    _centerTerrainPosition.x,
                    maxY,
                    _centerTerrainPosition.z));
        }

        private void SetStartAntiFogScale(float tileWidth)
        {
            // Scales by tileWidth / 740 from the current x scale, which is used for z too, and
            // sets y to 0. For example, an x scale of 2 with a tile width of 1110 gives 3.
            float scale = _startAntiFog.transform.localScale.x * tileWidth / BasicTileWidth;
            _startAntiFog.transform.localScale = new Vector3(scale, 0, scale);
        }

        private void CheckCouldBeHq(Building building)
        {
            // The checks are ordered: a building outside the area is OnTheEdge even if it is also
            // too big or small. Inside the area, too much volume wins over Small. A volume exactly
            // equal to MaxVolumeForPartialAdapt still passes, and a building that passes all three
            // checks is marked CouldBe.
            BuildingScaleType scaleType = BuildingsDatas.Instance.GetBuildingScaleType(building);
            bool hasTooMuchVolume = building.Volume > _firstHqConfig.MaxVolumeForPartialAdapt;
            bool isTooSmall = scaleType == BuildingScaleType.Small;
            var buildingPosition = building.transform.position;
            var isInArea = _availableArea.Contains(new Vector2(buildingPosition.x, buildingPosition.z));
            if (isInArea && !hasTooMuchVolume && !isTooSmall)
            {
                building.SetFirstHqPossibility(FirstHqPossibility.CouldBe);
                return;
            }

            if (!isInArea)
            {
                building.SetFirstHqPossibility(FirstHqPossibility.OnTheEdge);
                return;
            }

            if (hasTooMuchVolume)
            {
                building.SetFirstHqPossibility(FirstHqPossibility.TooBig);
                return;
            }

            if (isTooSmall)
            {
                building.SetFirstHqPossibility(FirstHqPossibility.TooSmall);
            }
        }

        public bool CanBeHorizontallyAdapted(Building building)
        {
            // True only when FirstHqConfig allows partial adaptation and AdaptConfig picks the
            // horizontal style.
            return _firstHqConfig.CanBePartiallyAdapted(building)
                    && _adaptConfig.SelectAdaptationStyle(building) == AdaptationStyle.Horizontal;
        }

        public void StartHorizontalPartialAdapt(Building building, float adaptValue)
        {
            // Camera dragging stays blocked while the horizontal cursor is active;
            // HandleHorizontalCursorDeselect unlocks it.
            Cameras.GameCamera.Active.BlockDragging();
            _horizontalAdaptHqCursor.SetBuilding(building, _firstHqConfig.MaxVolumeForFullAdapt, _adaptConfig.MinStartDragTime, false);
            _horizontalAdaptHqCursor.SetAdaptValueToClamp(adaptValue);
            CursorsManager.SelectCursor(_horizontalAdaptHqCursor, true);
        }

        private void HandleHorizontalCursorDeselect(PartialAdaptCursor partialAdaptCursor)
        {
            Cameras.GameCamera.Active.UnlockDragging();
            // If the drag was not cancelled, the popup opens with the value
            // FirstHqConfig.AdaptValueFor gives for the building. On cancel, the partial value
            // resets to 0 and the start cursor comes back.
            if (!partialAdaptCursor.IsAdaptationCanceled)
            {
                _adaptationStyle = CanBeHorizontallyAdapted(partialAdaptCursor.Building)
                        ? AdaptationStyle.Horizontal
                        : AdaptationStyle.Vertical;
                ShowSelectionPopup(partialAdaptCursor.Building, _firstHqConfig.AdaptValueFor(partialAdaptCursor.Building));
                return;
            }

            partialAdaptCursor.Building.PartialBuildingHandler.UpdatePartialValue(0.0f);
            CursorsManager.SelectCursor(_startAdaptHqCursor, true);
        }
    }
}
