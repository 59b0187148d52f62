/*
 * Editable camera config asset that serves tuning values through ITmsCameraParameters. Most
 * properties pass serialized fields straight through. The maximum height can be lifted by a flag,
 * and the minimum height can be replaced at runtime through TempMinY. OnValidate resets that
 * override. GetZoom maps either a zoom index or a camera height onto one of the configured Zoom
 * entries.
 */
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data;
using Sirenix.OdinInspector;
using TileMapSystemCamera.Parameters;
using UnityEngine;

namespace Cameras
{
    [CreateAssetMenu(fileName = "GameCameraConfig", menuName = "Configs/Cameras/GameCamera")]
    public class GameCameraParameters : Config, ITmsCameraParameters
    {
        [SerializeField] 
        private bool _unlockVerticalAxis;
        
        [SerializeField] 
        private Zoom[] _zooms;
        
        [SerializeField] 
        private float _movementSpeed;
        
        [SerializeField] 
        private float _minZoomSpeedModifier;
        
        [SerializeField] 
        private float _maxZoomSpeedModifier;
        
        [SerializeField] 
        private float _rotationSpeed;
        
        [SerializeField] 
        private float _zoomSpeed;
        
        [SerializeField] 
        private float _zoomAcceleration;
        
        [SerializeField] 
        private float _swipeAcceleration;
        
        [SerializeField] 
        private float _movingToTargetAcceleration;
        
        [SerializeField] 
        private float _maxYDistance;
        
        [SerializeField] 
        private float _minYDistance;
        
        [SerializeField] 
        private float _maxXAxisAngle;
        
        [SerializeField] 
        private float _minXAxisAngle;
        
        [SerializeField] 
        private AnimationCurve _xAxisAngleCurve;
        
        [SerializeField] 
        private float _billboardScaling = 0.0007f;
        
        [SerializeField] 
        private float fieldOfView = 90f;

        /// <summary>
        /// An auto-property, so Unity does not serialize it. The value lives only in memory and is
        /// treated as "no override" when it is 0.
        /// </summary>
        public float TempMinY { get; set; }
        public float ZoomInBillboardScale = 1f;
        public float ZoomOutBillboardScale = 0.6f;

        public float BillboardScaling => _billboardScaling;
        public float MovementSpeed => _movementSpeed;
        public float MinZoomSpeedModifier => _minZoomSpeedModifier;
        public float MaxZoomSpeedModifier => _maxZoomSpeedModifier;
        public float RotationSpeed => _rotationSpeed;
        public float ZoomSpeed => _zoomSpeed;
        public float ZoomAcceleration => _zoomAcceleration;
        public float SwipeAcceleration => _swipeAcceleration;
        public float MovingToTargetAcceleration => _movingToTargetAcceleration;
        
        /// <summary>
        /// With the vertical axis unlocked, the configured maximum is ignored and a fixed cap of
        /// 10000 is used.
        /// </summary>
        public float MaxYDistance => _unlockVerticalAxis 
            ? 10000 
            : _maxYDistance;
        
        /// <summary>
        /// Any non-zero TempMinY wins. For example, TempMinY 5 makes MinYDistance 5 whatever the
        /// configured minimum is.
        /// </summary>
        public float MinYDistance => TempMinY == 0
            ? _minYDistance
            : TempMinY;

        
        public float MaxXAxisAngle => _maxXAxisAngle;
        public float MinXAxisAngle => _minXAxisAngle;
        public AnimationCurve XAxisAngleCurve => _xAxisAngleCurve;
        public bool MoveByEdge => true;
        public float FieldOfView => fieldOfView;

        [SerializeField]
        private bool drawGizmo = false;

        public bool DrawGizmo => drawGizmo;
        
        /// <summary>
        /// Returns the first entry whose index field matches, or else the first entry. An empty
        /// array throws on the fallback.
        /// </summary>
        public Zoom GetZoom(int index)
        {
            foreach (var zoom in _zooms)
            {
                if (index == zoom.index)
                {
                    return zoom;
                }
            }

            return _zooms[0];
        }

        /// <summary>
        /// Snaps heights that are nearly equal to the configured bounds onto those exact values, so
        /// float error cannot push a height just outside every range. This uses the serialized
        /// minimum, not a TempMinY override.
        /// </summary>
        public Zoom GetZoom(float cameraZoom)
        {
            if (Mathf.Approximately(cameraZoom, _minYDistance))
            {
                cameraZoom = _minYDistance;    
            }else if (Mathf.Approximately(cameraZoom, _maxYDistance))
            {
                cameraZoom = _maxYDistance;
            }
            
            // Ranges are inclusive at both ends and checked in array order, so on overlap the
            // earlier entry wins.
            for (var i = 0; i < _zooms.Length; i++)
            {
                var zoom = _zooms[i];
                if (zoom.maxY >= cameraZoom && zoom.minY <= cameraZoom)
                {
                    return zoom;
                }
            }

            // A height that no range contains goes to the last entry if it is at or below that
            // entry's minY, and to the first entry otherwise. For example, with a last entry of
            // minY 10, height 8 picks the last entry. Relies on a non-empty array.
            return cameraZoom <= _zooms[_zooms.Length - 1].minY
                ? _zooms[_zooms.Length - 1]
                : _zooms[0];
        }
        
        
        /// <summary>
        /// Runs in the editor when the asset is loaded or changed, clearing any runtime height
        /// override.
        /// </summary>
        private void OnValidate()
        {
            TempMinY = 0f;
        }
    }
    
}
