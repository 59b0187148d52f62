/*
 * Switches between the normal 3D camera view and a full-screen tiled expedition map drawn on a
 * canvas. LateUpdate watches zoom input. Zooming out past the camera's maximum height opens the
 * view. Zooming in at the grid's maximum zoom, inside its zoom-in rect, closes it. Opening and
 * closing each set a guard flag, start a CanvasGroup fade, and clear the flag in a coroutine one
 * fade duration later, so no second transition can start in between. The static Active flag and
 * OnActiveChanged let other code follow the state, and the camera bounds follow the grid's zoom
 * while the view is open.
 */
using System;
using System.Collections;
using Cameras;
using Controllers;
using DG.Tweening;
using GameInput;
using MapEssentials;
using MapOperator.Runtime.Utils.Extensions;
using Rewired;
using UI;
using UnityEngine;
using Zenject;
using ZenjectExtensions.Installers;

namespace Expedition
{
    [RequireComponent(typeof(ExpeditionGridController))]
    public class ExpeditionView : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers outlive any single instance until OnDestroy sets it to null,
        /// which drops every subscriber at once.
        /// </summary>
        public static Action<bool> OnActiveChanged;

        private static bool _expeditionView;
        public static bool Active => _expeditionView;

        private const int PlayerId = 0;
        /// <summary>
        /// Built once in Awake from fadeDuration and reused by both fade coroutines; it waits in
        /// real time, so it ignores the time scale.
        /// </summary>
        public WaitForSecondsRealtime FadeWait;
        [Inject] private ZoomCanvas _zoomCanvas;
        [Inject] private HqSetterController _hqSetterController;
        [SerializeField] private float fadeDuration = 0.5f;
        private CanvasGroup _group;
        private Canvas _canvas;

        private ExpeditionGridController _expeditionGridController;

        private bool _isOpening = false;
        private bool _isClosing = false;

        private bool _ready;

        private Player _player;

        /// <summary>
        /// Awake reads _expeditionGridController to subscribe to it, so this injection must run
        /// before Awake.
        /// </summary>
        [Inject]
        public void Inject(Map map)
        {
            _expeditionGridController = GetComponent<ExpeditionGridController>();
            _expeditionGridController.Load(map);
        }

        private void OnGameStarted()
        {
            _ready = true;
        }

        private void Awake()
        {
            _group = GetComponent<CanvasGroup>();
            _canvas = GetComponent<Canvas>();
            _expeditionView = false;
            OnActiveChanged?.Invoke(false);

            FadeWait = new WaitForSecondsRealtime(fadeDuration);

            _expeditionGridController.OnZoomChange += OnZoomChange;
            GameInitializer.OnGameStart += OnGameStarted;

            _player = ReInput.players.GetPlayer(PlayerId);
        }

        private void OnZoomChange()
        {
            GameCamera.Active.Bounds = _expeditionView ? GetExpeditionBounds() : Map.Bound;
        }

        private void LateUpdate()
        {
            if (!_ready)
                return;
            
            if (CursorsManager.CurrentCursor is HorizontalAdaptHqCursor)
                return;

            if (_expeditionGridController.PauseTiler)
                return;
            
            if (_isOpening || _isClosing)
                return;

            // Opens only when the camera sits at its maximum height and the zoom axis is negative,
            // that is, the player keeps zooming out.
            if (GameCamera.Active.Zoom >= GameCamera.Active.Parameters.MaxYDistance && !_expeditionView &&
                _player.GetAxis("ZoomChange") < 0)
            {
                OpenExpeditionView();
                _zoomCanvas.ExpeditionBtn.Select();
            }
            else if (_expeditionGridController.Zoom >= _expeditionGridController.maxZoom && _expeditionView &&
                     _player.GetAxis("ZoomChange") > 0)
            {
                // Closing also needs the camera's XZ position inside the grid's zoom-in rect;
                // outside it, zooming in at maximum grid zoom does nothing here.
                if (_expeditionGridController.ZoomInZoneRect.Contains(GameCamera.Active.transform.position
                        .ToVector2XZ()))
                {
                    CloseExpeditionView();
                    _zoomCanvas.ExpeditionBtn.UnSelect();
                }
            }
        }

        private void FixedUpdate()
        {
            // Pins the camera's Y rotation at 0 on every physics step while the map is shown,
            // matching the rotation applied when it opens.
            if (_expeditionView)
                GameCamera.Active.SetYAxisRotation(0f);
        }

        private void Start()
        {
            GetComponent<Canvas>().worldCamera = GameCamera.Active.MarkersCamera;
            // Runs the full close path once so the world camera, fog and bounds start in their
            // normal state; this also sets _isClosing, so LateUpdate waits one fade before
            // reacting to input.
            CloseExpeditionView();
        }

        private void OnDestroy()
        {
            _expeditionGridController.OnZoomChange -= OnZoomChange;
            _expeditionView = false;
            OnActiveChanged = null;
            GameInitializer.OnGameStart -= OnGameStarted;
        }

        public void OpenExpeditionView()
        {
            if (_isOpening || _isClosing)
                return;

            GameCamera.Active.RotateYAxisTo(0f);
            GameCamera.Active.BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            GameCamera.Active.Bounds = GetExpeditionBounds();
            _canvas.enabled = true;
            _isOpening = true;
            _expeditionView = true;
            OnActiveChanged?.Invoke(true);
            StartCoroutine(OpenViewCoroutine());
        }

        private Rect GetExpeditionBounds()
        {
            // Each grid zoom level below 15 raises zoomThreshold by one and doubles both screen
            // terms. At Zoom 15 the factor is 1 and the rect width is |11 tiles −
            // Screen.width/TileResolution tiles| in world units; at Zoom 14 the screen term
            // doubles.
            var zoomThreshold = 15f - _expeditionGridController.Zoom;
            float baseOffset = ExpeditionGrid.MapSize * ExpeditionGrid.TileWorldSize -
                       zoomThreshold * ExpeditionGrid.TileWorldSize;
            float cameraOffset = ExpeditionGrid.TileWorldSize * 11f;
            float horizontalCompensateNewZoom = (float) Screen.width / ExpeditionGrid.TileResolution *
                                    ExpeditionGrid.TileWorldSize * Mathf.Pow(2, zoomThreshold);
            float verticalCompensateNewZoom = (float) Screen.height / ExpeditionGrid.TileResolution *
                                  ExpeditionGrid.TileWorldSize * Mathf.Pow(2, zoomThreshold);


            return new Rect(
                baseOffset / 2 -
                (cameraOffset - zoomThreshold * ExpeditionGrid.TileWorldSize) / 2 + horizontalCompensateNewZoom / 2,
                baseOffset / 2 -
                (cameraOffset - zoomThreshold * ExpeditionGrid.TileWorldSize) / 2 + verticalCompensateNewZoom / 2,
                Mathf.Abs(cameraOffset - horizontalCompensateNewZoom),
                Mathf.Abs(cameraOffset - verticalCompensateNewZoom)
                );
        }

        private IEnumerator OpenViewCoroutine()
        {
            _group.DOFade(1f, fadeDuration);
            yield return FadeWait;
            _expeditionGridController.RefreshTiles();
            // The world camera and volumetric fog are switched off only after the canvas is fully
            // opaque, so the switch happens behind it.
            GameCamera.Active.UnityCamera.enabled = false;
            VolumetricFogAndMist.VolumetricFog.instance.enabled = false;
            _isOpening = false;
        }

        public void CloseExpeditionView()
        {
            if (_isOpening || _isClosing)
                return;

            GameCamera.Active.UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            GameCamera.Active.Bounds = Map.Bound;
            // Re-enabled before the fade-out starts, so the world is already rendering while the
            // canvas turns transparent.
            GameCamera.Active.UnityCamera.enabled = true;
            VolumetricFogAndMist.VolumetricFog.instance.enabled = true;
            var position = GameCamera.Active.transform.position;
            // Keeps X and Z but puts the camera just under ExpeditionGrid.MaxCameraY before
            // zooming in.
            GameCamera.Active.SetPosition(new Vector3(position.x, ExpeditionGrid.MaxCameraY - 0.1f, position.z));
            GameCamera.Active.ZoomIn();
            _expeditionView = false;
            OnActiveChanged?.Invoke(false);
            _isClosing = true;
            // Restores the HQ placement cursor if a selection was in progress; LateUpdate ignores
            // input while that cursor is active.
            if (_hqSetterController.IsSelecting)
            {
                _hqSetterController.EnableAdaptHqCursor();
            }

            StartCoroutine(CloseViewCoroutine());
        }

        private IEnumerator CloseViewCoroutine()
        {
            _group.DOFade(0f, fadeDuration);
            yield return FadeWait;
            // The canvas is disabled only after the fade to 0 has run; OpenExpeditionView enables
            // it again before fading in.
            _canvas.enabled = false;
            _isClosing = false;
        }
    }
}
