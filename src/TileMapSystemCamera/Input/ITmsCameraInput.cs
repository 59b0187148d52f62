using UnityEngine;

namespace TileMapSystemCamera.Input
{
    /// <summary>
    /// What the player does to the camera this frame.
    /// </summary>
    public interface ITmsCameraInput
    {
        /// <summary>
        /// Cursor position in screen pixels.
        /// </summary>
        Vector2 GetMousePosition();

        /// <summary>
        /// Movement on the ground: x to the right, y forward, 1 at normal speed.
        /// </summary>
        Vector2 GetMovementDirection();

        /// <summary>
        /// Positive zooms out, negative zooms in.
        /// </summary>
        float GetZoomDelta();

        /// <summary>
        /// Turn around the vertical axis, 1 at normal speed.
        /// </summary>
        float GetRotationDelta();

        bool DoubleClicked();

        bool IsHoldingPrimaryInput();

        bool IsHoldingMiddleButton();

        bool Clicked();
    }
}
