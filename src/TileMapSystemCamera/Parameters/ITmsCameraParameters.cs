using UnityEngine;

namespace TileMapSystemCamera.Parameters
{
    /// <summary>
    /// How the camera moves: speeds, height range (the zoom), tilt range and field of view.
    /// </summary>
    public interface ITmsCameraParameters
    {
        /// <summary>
        /// Ground speed at the lowest height, in world units per second.
        /// </summary>
        float MovementSpeed { get; }

        float MinZoomSpeedModifier { get; }

        float MaxZoomSpeedModifier { get; }

        /// <summary>
        /// Degrees per second.
        /// </summary>
        float RotationSpeed { get; }

        /// <summary>
        /// Share of the height range one unit of zoom input moves.
        /// </summary>
        float ZoomSpeed { get; }

        float ZoomAcceleration { get; }

        float SwipeAcceleration { get; }

        float MovingToTargetAcceleration { get; }

        float MaxYDistance { get; }

        float MinYDistance { get; }

        /// <summary>
        /// Tilt at the greatest height.
        /// </summary>
        float MaxXAxisAngle { get; }

        /// <summary>
        /// Tilt at the lowest height.
        /// </summary>
        float MinXAxisAngle { get; }

        /// <summary>
        /// Maps the height (0 lowest, 1 greatest) to the tilt between the two angles.
        /// </summary>
        AnimationCurve XAxisAngleCurve { get; }

        bool MoveByEdge { get; }

        float FieldOfView { get; }

        bool DrawGizmo { get; }
    }
}
