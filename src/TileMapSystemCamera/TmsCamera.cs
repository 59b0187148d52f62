/*
 * Drives a strategy camera once per frame in LateUpdate. It reads Input and turns keys, screen
 * edge, drag, zoom and rotation into direct transform changes or into target values. It then
 * advances any fly-to move or object following, eases height toward the zoom target and yaw toward
 * the yaw target, and writes the result through ApplyPosition. Height serves as zoom: it is
 * clamped to the parameters' Y range and sets the tilt, so every position or yaw change re-tilts
 * the camera. Nothing happens while Parameters is null, and Input and AltitudeProvider may be left
 * unset. Easing runs on unscaled time, so it continues when Time.timeScale is zero.
 */
using System;
using TileMapSystemCamera.Extensions;
using TileMapSystemCamera.Input;
using TileMapSystemCamera.Parameters;
using UnityEngine;

namespace TileMapSystemCamera
{
    /// <summary>
    /// A strategy camera over the tile map: it flies at a height (its zoom) between the parameters'
    /// limits, tilted by height and turned around the vertical axis, moved by the input (keys,
    /// screen edge, dragging the ground, double click), kept inside Bounds on the ground, and can
    /// follow an object or fly to a position.
    /// </summary>
    public class TmsCamera : MonoBehaviour
    {
        /// <summary>
        /// Share of the screen width and height that counts as the scrolling edge. On a
        /// 1920-pixel-wide screen that is 38.4 pixels on each side.
        /// </summary>
        public const float EdgeSize = 0.02f;

        [SerializeField] private Camera _unityCamera;

        /// <summary>
        /// -1 means no zoom target. Any value of 0 or more is a height that LateUpdate eases
        /// toward.
        /// </summary>
        private float _targetZoom = -1f;
        /// <summary>
        /// _yaw is the heading currently applied, kept in [0, 360). _targetYaw is the heading
        /// LateUpdate turns toward.
        /// </summary>
        private float _yaw;
        private float _targetYaw;
        private bool _draggingBlocked;
        private bool _moveByEdgeBlocked;
        private bool _dragging;
        /// <summary>
        /// The ground point under the cursor when the drag began. It stays under the cursor while
        /// the drag lasts.
        /// </summary>
        private Vector3 _dragOrigin;
        /// <summary>
        /// Last frame's cursor position, used for the horizontal delta of a middle-button turn.
        /// </summary>
        private Vector2 _lastMousePosition;
        private Transform _followed;
        /// <summary>
        /// Fly-to state that StartMove writes and StepMove reads.
        /// </summary>
        private Vector3 _moveFrom;
        private Vector3 _moveTarget;
        private float _moveTime;
        private float _moveElapsed;
        private bool _moveClamped;
        private bool _moveTimed;

        public event Action<float> OnZoomChange;

        public event Action<float> OnCameraRotate;

        public ITmsCameraInput Input { get; set; }

        public IAltitudeProvider AltitudeProvider { get; set; }

        public ITmsCameraParameters Parameters { get; set; }

        /// <summary>
        /// The ground area (x, z) the camera stays over.
        /// </summary>
        public Rect Bounds { get; set; } = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);

        /// <summary>
        /// Falls back to the Camera on this object and caches it.
        /// </summary>
        public Camera UnityCamera => _unityCamera != null ? _unityCamera : _unityCamera = GetComponent<Camera>();

        /// <summary>
        /// The camera's height.
        /// </summary>
        public float Zoom => transform.position.y;

        public float YAxisRotation => _yaw;

        public bool IsMovingToCustomPosition { get; private set; }

        public void SetPosition(Vector3 position)
        {
            // Clamps to Bounds and the height range at once. Following and fly-to moves are not
            // cancelled, so they set the position again in the next LateUpdate.
            ApplyPosition(position, true);
        }

        public void MoveToZoom(float zoom)
        {
            // Only the target is clamped here; LateUpdate eases toward it over the following
            // frames. Without Parameters the value is kept unclamped.
            _targetZoom = ClampZoom(zoom);
        }

        public void ZoomIn()
        {
            // Targets the lowest allowed height. Without Parameters it targets the current height,
            // which leaves the camera where it is.
            MoveToZoom(Parameters != null ? Parameters.MinYDistance : Zoom);
        }

        /// <summary>
        /// Flies over the position at the current height; clampToBounds keeps the target in Bounds.
        /// </summary>
        public void MoveTo(Vector3 position, bool clampToBounds = true)
        {
            // Keeps the current height and passes a time of zero, which makes an eased move with
            // no fixed duration.
            StartMove(new Vector3(position.x, Zoom, position.z), clampToBounds, 0f);
        }

        /// <summary>
        /// Flies to the position, height included, in the given seconds.
        /// </summary>
        public void MoveToPosInTime(Vector3 position, bool clampToBounds, float time)
        {
            // A time of zero or less gives the eased untimed move, which keeps the current height
            // and ignores position.y.
            StartMove(position, clampToBounds, Mathf.Max(time, 0f));
        }

        public void FollowObject(Transform target)
        {
            _followed = target;
            // Following cancels a fly-to move. Starting a move later clears the followed object
            // again.
            IsMovingToCustomPosition = false;
        }

        public void StopFollowingObject()
        {
            _followed = null;
        }

        public void BlockDragging()
        {
            _draggingBlocked = true;
            // Also ends a drag in progress, so after unblocking a new press must record a new
            // origin.
            _dragging = false;
        }

        public void UnlockDragging()
        {
            _draggingBlocked = false;
        }

        public void BlockMoveByEdge()
        {
            _moveByEdgeBlocked = true;
        }

        public void UnblockMoveByEdge()
        {
            _moveByEdgeBlocked = false;
        }

        public void SetYAxisRotation(float angle)
        {
            // Applies the turn at once. RotateYAxisTo only sets the target, which LateUpdate
            // reaches at RotationSpeed.
            _targetYaw = Mathf.Repeat(angle, 360f);
            ApplyYaw(angle);
        }

        public void RotateYAxisTo(float angle)
        {
            _targetYaw = Mathf.Repeat(angle, 360f);
        }

        /// <summary>
        /// The ground point under the screen point (pixels).
        /// </summary>
        public Vector3 ScreenToWorldPosition(Vector3 screenPosition)
        {
            // Without a Camera the ray runs along the transform's forward from its position, and
            // screenPosition plays no part.
            Ray ray = UnityCamera != null
                ? UnityCamera.ScreenPointToRay(screenPosition)
                : new Ray(transform.position, transform.rotation * Vector3.forward);
            // The ray is first cut at y = 0. If it runs parallel or points upward, the point under
            // the camera at y = 0 is returned.
            if (!ray.TryGetPointAtHeight(0f, out Vector3 point))
            {
                return new Vector3(transform.position.x, 0f, transform.position.z);
            }

            // One refinement step: the altitude is sampled at the y = 0 hit and the ray is cut
            // again at that height. A hit at (10, 0, 5) with altitude 2 moves to where the ray
            // reaches y = 2. Steep terrain can leave it off by the slope between the two points.
            if (AltitudeProvider != null && ray.TryGetPointAtHeight(AltitudeProvider.GetAltitude(point), out Vector3 onGround))
            {
                point = onGround;
            }

            return point;
        }

        public Vector3 ViewportToWorldPosition(Vector3 viewportPosition)
        {
            Vector3 screen = UnityCamera != null
                ? UnityCamera.ViewportToScreenPoint(viewportPosition)
                : new Vector3(viewportPosition.x * Screen.width, viewportPosition.y * Screen.height);
            return ScreenToWorldPosition(screen);
        }

        public Vector3 GetMousePositionInWorldSpace()
        {
            // Without Input the bottom-left screen corner is used.
            return ScreenToWorldPosition(Input != null ? (Vector3) Input.GetMousePosition() : Vector3.zero);
        }

        public Vector3 GetScreenCenterInWorldSpace()
        {
            return ViewportToWorldPosition(new Vector3(0.5f, 0.5f));
        }

        /// <summary>
        /// The order matters. Input may cancel moves and change targets. Move or follow then
        /// overrides x and z, height eases, yaw turns, and ApplyPosition clamps and tilts last.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (Parameters == null)
            {
                return;
            }

            float deltaTime = Time.unscaledDeltaTime;
            if (Input != null)
            {
                HandleInput(deltaTime);
            }

            Vector3 position = transform.position;
            if (IsMovingToCustomPosition)
            {
                position = StepMove(deltaTime);
            }
            else if (_followed != null)
            {
                // Following copies the target's x and z and keeps the camera's own height.
                position = new Vector3(_followed.position.x, position.y, _followed.position.z);
            }

            // A timed move drives the height itself, so zoom easing waits until it ends.
            if (_targetZoom >= 0f && !(IsMovingToCustomPosition && _moveTimed))
            {
                // With ZoomAcceleration 5 and a 0.02 s frame, Smoothing gives 1 - e^-0.1 ≈ 0.095,
                // so the camera closes about 9.5% of the remaining gap that frame.
                position.y = Mathf.Lerp(position.y, _targetZoom, Smoothing(Parameters.ZoomAcceleration, deltaTime));
            }

            if (!Mathf.Approximately(_yaw, _targetYaw))
            {
                // Shortest signed turn in [-180, 180). From 350 to 10: Repeat(10 - 350 + 180, 360)
                // = 200, minus 180 gives +20.
                float delta = Mathf.Repeat(_targetYaw - _yaw + 180f, 360f) - 180f;
                // At least 1 degree per second so a zero speed still arrives. At 90 and 0.02 s the
                // step is 1.8 degrees, and the yaw snaps to the target once the gap is within one
                // step.
                float step = Mathf.Max(Parameters.RotationSpeed, 1f) * deltaTime;
                ApplyYaw(Mathf.Abs(delta) <= step ? _targetYaw : _yaw + Mathf.Sign(delta) * step);
            }

            // Clamps to Bounds except during a move started without clamping.
            ApplyPosition(position, !IsMovingToCustomPosition || _moveClamped);
        }

        private void HandleInput(float deltaTime)
        {
            Vector2 mouse = Input.GetMousePosition();
            Vector2 direction = Input.GetMovementDirection();
            // The screen edge is used only when no direction was pressed.
            if (Parameters.MoveByEdge && !_moveByEdgeBlocked && direction == Vector2.zero)
            {
                direction = EdgeDirection(mouse);
            }

            float rotation = Input.GetRotationDelta();
            if (Input.IsHoldingMiddleButton())
            {
                // Each pixel of horizontal cursor travel counts as 0.1 of rotation input, which is
                // then scaled by RotationSpeed and deltaTime like key rotation.
                rotation += (mouse.x - _lastMousePosition.x) * 0.1f;
            }

            if (!Mathf.Approximately(rotation, 0f))
            {
                _targetYaw = Mathf.Repeat(_targetYaw + rotation * Parameters.RotationSpeed * deltaTime, 360f);
            }

            float zoomDelta = Input.GetZoomDelta();
            if (!Mathf.Approximately(zoomDelta, 0f))
            {
                float range = Parameters.MaxYDistance - Parameters.MinYDistance;
                // Builds on the pending target rather than the current height, so wheel steps add
                // up before the camera arrives. With a range of 100 and ZoomSpeed 0.1, one unit of
                // input adds 10.
                MoveToZoom((_targetZoom >= 0f ? _targetZoom : Zoom) + zoomDelta * Parameters.ZoomSpeed * range);
            }

            if (direction != Vector2.zero)
            {
                StopCustomMoves();
                // Speed scales with height: the modifier moves from MinZoomSpeedModifier at the
                // lowest height to MaxZoomSpeedModifier at the greatest.
                float speed = Parameters.MovementSpeed * Mathf.Lerp(Parameters.MinZoomSpeedModifier,
                    Parameters.MaxZoomSpeedModifier, NormalizedHeight(Zoom));
                // Turned by the yaw so forward input follows the camera's heading on the ground.
                Vector3 move = Quaternion.Euler(0f, _yaw, 0f) * new Vector3(direction.x, 0f, direction.y);
                // Written straight to the transform; ApplyPosition clamps it at the end of the
                // frame.
                transform.position += move * (speed * deltaTime);
            }

            if (Input.IsHoldingPrimaryInput() && !_draggingBlocked)
            {
                Vector3 underMouse = ScreenToWorldPosition(mouse);
                // The first frame of a press only records the grabbed ground point.
                if (!_dragging)
                {
                    _dragging = true;
                    _dragOrigin = underMouse;
                }
                else
                {
                    StopCustomMoves();
                    // Moving by origin minus the point now under the cursor puts the grabbed
                    // ground point back under the cursor, so the map follows the cursor.
                    Vector3 shift = _dragOrigin - underMouse;
                    transform.position += new Vector3(shift.x, 0f, shift.z);
                }
            }
            else
            {
                _dragging = false;
            }

            if (Input.DoubleClicked())
            {
                // Flies over the clicked ground point at the current height, clamped to Bounds.
                MoveTo(ScreenToWorldPosition(mouse));
            }

            // Stored every frame, so the middle-button delta covers one frame only.
            _lastMousePosition = mouse;
        }

        private Vector2 EdgeDirection(Vector2 mouse)
        {
            float width = Screen.width;
            float height = Screen.height;
            // A zero-sized screen yields no edge direction.
            if (width <= 0f || height <= 0f)
            {
                return Vector2.zero;
            }

            var direction = Vector2.zero;
            // x and y are tested separately, so a corner gives a diagonal such as (-1, 1).
            if (mouse.x <= width * EdgeSize) direction.x = -1f;
            else if (mouse.x >= width * (1f - EdgeSize)) direction.x = 1f;
            if (mouse.y <= height * EdgeSize) direction.y = -1f;
            else if (mouse.y >= height * (1f - EdgeSize)) direction.y = 1f;
            return direction;
        }

        private void StartMove(Vector3 target, bool clampToBounds, float time)
        {
            // A move cancels following and starts from wherever the camera is now.
            _followed = null;
            _moveFrom = transform.position;
            _moveTarget = clampToBounds ? ClampToBounds(target) : target;
            _moveClamped = clampToBounds;
            _moveTimed = time > 0f;
            _moveTime = time;
            _moveElapsed = 0f;
            IsMovingToCustomPosition = true;
            if (_moveTimed)
            {
                // A timed move clears the zoom target so that no old target pulls the height once
                // the move ends.
                _targetZoom = -1f;
            }
        }

        private Vector3 StepMove(float deltaTime)
        {
            Vector3 position;
            if (_moveTimed)
            {
                _moveElapsed += deltaTime;
                // _moveTime is greater than zero whenever _moveTimed is set, so the division is
                // defined.
                float t = Mathf.Clamp01(_moveElapsed / _moveTime);
                // Smoothstep easing t²(3 - 2t): slow at both ends, and t = 0.25 gives 0.15625 of
                // the way.
                position = Vector3.Lerp(_moveFrom, _moveTarget, t * t * (3f - 2f * t));
                // The move ends on the frame t reaches 1, and that frame lands exactly on the
                // target.
                IsMovingToCustomPosition = t < 1f;
            }
            else
            {
                Vector3 current = transform.position;
                Vector3 flatTarget = new Vector3(_moveTarget.x, current.y, _moveTarget.z);
                // Acceleration is raised to at least 1 so the move always converges.
                float smoothing = Smoothing(Mathf.Max(Parameters.MovingToTargetAcceleration, 1f), deltaTime);
                position = Vector3.Lerp(current, flatTarget, smoothing);
                // The move stops within 0.1 world units (squared distance 0.01) and snaps to the
                // target.
                IsMovingToCustomPosition = (position - flatTarget).sqrMagnitude > 0.01f;
                if (!IsMovingToCustomPosition)
                {
                    position = flatTarget;
                }
            }

            return position;
        }

        private void StopCustomMoves()
        {
            IsMovingToCustomPosition = false;
            _followed = null;
        }

        private void ApplyPosition(Vector3 position, bool clampToBounds)
        {
            // The height is read before writing so OnZoomChange fires only on a real change.
            float oldZoom = Zoom;
            if (clampToBounds)
            {
                position = ClampToBounds(position);
            }

            // Height is always clamped, even for a move started without bounds clamping.
            position.y = ClampZoom(position.y);
            transform.position = position;
            // Tilt depends on the new height, so it is applied after the position is written.
            ApplyTilt();
            if (!Mathf.Approximately(oldZoom, position.y))
            {
                OnZoomChange?.Invoke(position.y);
            }
        }

        private Vector3 ClampToBounds(Vector3 position)
        {
            Rect bounds = Bounds;
            // The Rect's y axis stands for world z.
            return new Vector3(Mathf.Clamp(position.x, bounds.xMin, bounds.xMax), position.y, Mathf.Clamp(position.z, bounds.yMin, bounds.yMax));
        }

        private void ApplyYaw(float yaw)
        {
            float old = _yaw;
            _yaw = Mathf.Repeat(yaw, 360f);
            ApplyTilt();
            if (!Mathf.Approximately(old, _yaw))
            {
                OnCameraRotate?.Invoke(_yaw);
            }
        }

        private void ApplyTilt()
        {
            if (Parameters == null)
            {
                return;
            }

            float height = NormalizedHeight(Zoom);
            // The curve maps normalized height to the blend between the two tilts. Without a curve
            // the blend is linear.
            float t = Parameters.XAxisAngleCurve != null ? Parameters.XAxisAngleCurve.Evaluate(height) : height;
            transform.rotation = Quaternion.Euler(Mathf.Lerp(Parameters.MinXAxisAngle, Parameters.MaxXAxisAngle, t), _yaw, 0f);
        }

        private float ClampZoom(float zoom)
        {
            return Parameters == null ? zoom : Mathf.Clamp(zoom, Parameters.MinYDistance, Parameters.MaxYDistance);
        }

        private float NormalizedHeight(float zoom)
        {
            // An empty or inverted height range counts as the lowest height, giving the lowest
            // tilt and speed modifier.
            if (Parameters == null || Parameters.MaxYDistance <= Parameters.MinYDistance)
            {
                return 0f;
            }

            return Mathf.Clamp01((zoom - Parameters.MinYDistance) / (Parameters.MaxYDistance - Parameters.MinYDistance));
        }

        private static float Smoothing(float acceleration, float deltaTime)
        {
            // Exponential easing 1 - e^(-a·dt), with a raised to at least 0.01. Two frames of dt
            // close the same share of the gap as one frame of 2·dt, so the result does not depend
            // on frame rate.
            return 1f - (float) Math.Exp(-Mathf.Max(acceleration, 0.01f) * deltaTime);
        }
    }
}
