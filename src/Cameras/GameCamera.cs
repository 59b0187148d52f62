/*
 * Drives the map camera on top of TmsCamera, switching between a normal and an expedition
 * parameter set and gating player input. Initialize must run first: it installs GameCameraInput
 * and the raycast altitude provider, publishes the instance through the static Active, and copies
 * the field of view to the markers camera. Start then subscribes to expedition toggles so
 * Parameters follows ExpeditionView. Block and unblock calls forward per-channel reasons to
 * GameCameraInput, and centering can block every channel for the length of the move before a
 * coroutine clears them. Zoom helpers map altitude to 0–1 values and to tile zoom levels.
 */
namespace Cameras
{
    using System.Collections;
    using DG.Tweening;
    using Expedition;
    using JetBrains.Annotations;
    using MapEssentials;
    using MapOperator.Runtime.Utils.Extensions;
    using TileMapSystemCamera;
    using UnityEngine;
    using Zenject;

    public class GameCamera : TmsCamera
    {
        /// <summary>
        /// Secondary camera kept in step with the main one: Initialize copies the field of view and
        /// sets its far clip plane from the expedition altitude limit.
        /// </summary>
        [SerializeField] private Camera _secondCameraMarkersMap;

        [SerializeField] private GameCameraParameters _gameCameraParameters;

        [SerializeField] private GameCameraParameters _expeditionCameraParameters;

        /// <summary>
        /// Used only to open the expedition view when centering on a point outside the map bound.
        /// </summary>
        [Inject] private ExpeditionView _expeditionView;

        [SerializeField] private VolumetricFogAndMist.VolumetricFogPreT volumetricFogPosT;

        /// <summary>
        /// Set in Initialize and cleared in OnDestroy; UpdateShaderCameraValues reads this static
        /// rather than the instance it is called on.
        /// </summary>
        public static GameCamera Active;

        /// <summary>
        /// Chosen from ExpeditionView.Active at each read, separately from the Parameters field
        /// that OnExpeditionStateChanged keeps.
        /// </summary>
        public GameCameraParameters GameCameraParameters
        {
            get
            {
                if (!ExpeditionView.Active)
                    return _gameCameraParameters;
                return _expeditionCameraParameters;
            }
        }

        public GameCameraParameters GameViewParameter => _gameCameraParameters;

        public Camera MarkersCamera => _secondCameraMarkersMap;

        private readonly int _zoomPropertyId = Shader.PropertyToID("_Zoom");

        /// <summary>
        /// Serves both as the centering move duration and as the delay before input is unblocked,
        /// so the unblock lands when the move ends.
        /// </summary>
        private const float CenterTime = 1f;
        /// <summary>
        /// Created once in Start and reused by every centering coroutine.
        /// </summary>
        private WaitForSeconds _waitForUnblockCam;

        public VolumetricFogAndMist.VolumetricFogPreT VolumetricFogPosT => volumetricFogPosT;
        public Transform UnityCamTransform => UnityCamera.transform;


        [UsedImplicitly]
        public void Initialize()
        {
            Input = new GameCameraInput();
            AltitudeProvider = new GameCameraAltitudeProvider();
            Active = this;
            // Parameters is assigned before the null check, and Input, AltitudeProvider and Active
            // are already set if the exception is thrown.
            Parameters = _gameCameraParameters;
            if (_gameCameraParameters == null)
                throw new System.NullReferenceException(
                    "Can't instantiate game camera, provided parameters are not type of GameCameraParameters");

            UnityCamera.fieldOfView = _gameCameraParameters.FieldOfView;
            _secondCameraMarkersMap.fieldOfView = _gameCameraParameters.FieldOfView;
            // Far clip is twice the expedition maximum altitude, for example MaxYDistance 5000
            // gives 10000.
            _secondCameraMarkersMap.farClipPlane = _expeditionCameraParameters.MaxYDistance * 2;
        }

        private void Start()
        {
            // Paired with the removal in OnDestroy so a destroyed camera stops receiving
            // expedition toggles.
            ExpeditionView.OnActiveChanged += OnExpeditionStateChanged;
            _waitForUnblockCam = new WaitForSeconds(CenterTime);
        }

        private void OnExpeditionStateChanged(bool active)
        {
            Parameters = active ? _expeditionCameraParameters : _gameCameraParameters;
        }

        private void OnDestroy()
        {
            Active = null;
            ExpeditionView.OnActiveChanged -= OnExpeditionStateChanged;
        }

        public void BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason reason)
        {
            // Each block and unblock method does nothing when Input is not a GameCameraInput.
            if (Input is GameCameraInput gameCameraInput)
                gameCameraInput.BlockCameraMovementKeyboard(reason);
        }

        public void UnblockCameraInputMovementKeyboard(GameCameraInput.BlockReason reason)
        {
            // Removes only the given reason, and only while the channel reports itself blocked.
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsMovementKeyboardBlocked)
                gameCameraInput.UnblockCameraMovementKeyboard(reason);
        }

        public void BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput)
                gameCameraInput.BlockCameraRotateKeyboard(reason);
        }

        public void UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsRotateKeyboardBlocked)
                gameCameraInput.UnblockCameraRotateKeyboard(reason);
        }

        public void BlockCameraInputMovementMouse(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput)
                gameCameraInput.BlockCameraMovementMouse(reason);
        }

        public void UnblockCameraInputMovementMouse(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsMovementMouseBlocked)
                gameCameraInput.UnblockCameraMovementMouse(reason);
        }

        public void BlockCameraZoomMovement(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput)
                gameCameraInput.BlockCameraZoom(reason);
        }

        public void UnblockCameraZoomMovement(GameCameraInput.BlockReason reason)
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsZoomBlocked)
                gameCameraInput.UnblockCameraZoom(reason);
        }

        public void UnblockCameraZoomMovement()
        {
            // The overloads without a reason reset the channel to None and drop every reason on
            // it, including Pause and CenterCamera.
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsZoomBlocked)
                gameCameraInput.SetZoomBlockReason(GameCameraInput.BlockReason.None);
        }

        public void UnblockCameraInputMovementKeyboard()
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsMovementKeyboardBlocked)
                gameCameraInput.SetMovementKeyboardBlockReason(GameCameraInput.BlockReason.None);
        }

        public void UnblockCameraInputRotateKeyboard()
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsRotateKeyboardBlocked)
                gameCameraInput.SetRotateKeyboardBlockReason(GameCameraInput.BlockReason.None);
        }

        public void UnblockCameraInputMovementMouse()
        {
            if (Input is GameCameraInput gameCameraInput && gameCameraInput.IsMovementMouseBlocked)
                gameCameraInput.SetMovementMouseBlockReason(GameCameraInput.BlockReason.None);
        }

        public void ShowDebugZoomInfo()
        {
            new GameObject("[Debug]_ZoomInfoViewer").AddComponent<ZoomInfoViewer>().Init(this);
        }

        public float NormalizedRotation()
        {
            var minX = Mathf.Clamp(Parameters.MaxXAxisAngle, 0f, 90f);
            var maxX = Mathf.Clamp(Parameters.MinXAxisAngle, 0f, 90f);
            // Maps pitch to a 0–1 range between the clamped angle limits: MinXAxisAngle 30,
            // MaxXAxisAngle 80 and pitch 55 give (55-30)/(80-30) = 0.5. Equal limits divide by
            // zero and give an infinite or NaN float.
            return (UnityCamera.transform.rotation.eulerAngles.x - maxX) / (minX - maxX);
        }

        public void UpdateShaderCameraValues()
        {
            // Pushes the 0–1 zoom of the active camera into the global "_Zoom" shader value.
            var normalizedZoom = Active.NormalizedGameZoom2();
            Shader.SetGlobalFloat(_zoomPropertyId, normalizedZoom);
        }

        public float NormalizedGameZoom()
        {
            // The upper end is the game parameters' level-0 minY plus 450, and the lower end comes
            // from the current Parameters. For example MinYDistance 100 and minY 250 give 700, so
            // Zoom 400 yields 300/600 = 0.5. The result is not clamped.
            var maxZoom = _gameCameraParameters.GetZoom(0).minY + 450;
            return (Zoom - Parameters.MinYDistance) / (maxZoom - Parameters.MinYDistance);
        }

        public float NormalizedGameZoom2()
        {
            // Spans the full altitude range: Min 100, Max 1100 and Zoom 600 give 0.5.
            return (Zoom - Parameters.MinYDistance) / (Parameters.MaxYDistance - Parameters.MinYDistance);
        }

        public void MoveToNormalizedGameZoom(float normalizedZoom)
        {
            var maxZoom = _gameCameraParameters.GetZoom(0).minY + 450;
            // Inverse of NormalizedGameZoom over the same range. Mathf.Lerp clamps the input to
            // 0–1, so the target never leaves that range.
            MoveToZoom((Mathf.Lerp(Parameters.MinYDistance, maxZoom, normalizedZoom)));
        }

        public int GetTileZoom(float zoom)
        {
            // Tile zoom always comes from the game parameters, even during an expedition.
            return _gameCameraParameters.GetZoom(zoom).tileZoom;
        }

        public int GetTileZoom()
        {
            return GetTileZoom(Zoom);
        }

        public int GetHighestTileZoom()
        {
            return _gameCameraParameters.GetZoom(3).tileZoom;
        }

        public int GetLowestTileZoom()
        {
            return _gameCameraParameters.GetZoom(0).tileZoom;
        }

        public Vector3 GetPositionOnYEqualsAndVieport(float y, Vector3 vieport)
        {
            // Goes from viewport to screen to world through the base camera's projection, then
            // forces the height to y.
            var point = ScreenToWorldPosition(UnityCamera.ViewportToScreenPoint(vieport));
            point.y = y;
            return point;
        }

        public void CenterOnObjectWithCamZoom(Transform aimTransform, bool blockCamMovement = false)
        {
            CenterOnObjectWithCamZoom(aimTransform.position, blockCamMovement);
        }

        public void CenterOnObjectWithCamZoom(Vector3 transformPosition, bool blockCamMovement = false)
        {
            // Stops following first so the tracked object does not pull the camera away from the
            // new target.
            StopFollowingObject();

            if (blockCamMovement)
                BlockOnCenterCamera();

            var newPosition = new Vector3(transformPosition.x, Zoom, transformPosition.z);
            // Inside the map bound the camera keeps its current altitude. Outside it, the camera
            // first jumps to the game's maximum altitude at its current XZ and opens the
            // expedition view, unless an expedition is already active.
            if (Map.Bound.Contains(transformPosition.ToVector2XZ()))
            {
                MoveToPosInTime(newPosition, true, CenterTime);
            }
            else
            {
                if (!ExpeditionView.Active)
                {
                    var pos = transform.position;
                    SetPosition(new Vector3(pos.x, _gameCameraParameters.MaxYDistance, pos.z));
                    newPosition.y = _gameCameraParameters.MaxYDistance;
                    _expeditionView.OpenExpeditionView();
                }

                MoveToPosInTime(newPosition, false, CenterTime);
            }

            if (blockCamMovement)
                StartCoroutine(WaitForFinishCenter(newPosition));
        }

        private IEnumerator WaitForFinishCenter(Vector3 targetPos)
        {
            yield return _waitForUnblockCam;

            Unblock();
        }


        public void MoveToWithTime(Vector3 position, float time, System.Action onAnimationComplete = null)
        {
            // The tween is not kept or killed. On completion SetPosition snaps to the exact target
            // so the camera's own position state matches, and only then does the callback run.
            transform.DOMove(position, time).OnComplete(() =>
            {
                SetPosition(position);
                onAnimationComplete?.Invoke();
            });
        }

        public void SetInitialPosition(Vector3 vector3XZ)
        {
            SetPosition(vector3XZ);
            // Refreshes the shader zoom at once instead of waiting for a later update.
            UpdateShaderCameraValues();
        }

        public void PauseGameCamera()
        {
            BlockCameraZoomMovement(GameCameraInput.BlockReason.Pause);
            BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason.Pause);
            BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            BlockCameraInputMovementMouse(GameCameraInput.BlockReason.Pause);
        }

        public void UnpauseGameCamera()
        {
            // Removes only the Pause reason, so channels blocked for other reasons stay blocked.
            UnblockCameraZoomMovement(GameCameraInput.BlockReason.Pause);
            UnblockCameraInputMovementKeyboard(GameCameraInput.BlockReason.Pause);
            UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason.Pause);
            UnblockCameraInputMovementMouse(GameCameraInput.BlockReason.Pause);
        }

        /// <summary>
        /// Clear block reasons.
        /// </summary>
        public void Unblock()
        {
            // Unlocks dragging and resets all four input channels to no block reason.
            UnlockDragging();
            UnblockCameraZoomMovement();
            UnblockCameraInputMovementKeyboard();
            UnblockCameraInputRotateKeyboard();
            UnblockCameraInputMovementMouse();
        }

        private void BlockOnCenterCamera()
        {
            BlockCameraZoomMovement(GameCameraInput.BlockReason.CenterCamera);
            BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason.CenterCamera);
            BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.CenterCamera);
            BlockCameraInputMovementMouse(GameCameraInput.BlockReason.CenterCamera);
        }
    }
}
