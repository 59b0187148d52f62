using System;
using System.Collections.Generic;
using Cameras;
using TileMapSystemCamera.Input;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CameraKeysTests
    {
        /// <summary>The camera keys the player holds, as the camera's input reads them.</summary>
        internal sealed class Keys : ITmsCameraInput
        {
            public Vector2 Move;
            public float Zoom;
            public bool DoubleClick;

            public Vector2 GetMousePosition() => new Vector2(Screen.width / 2f, Screen.height / 2f);
            public Vector2 GetMovementDirection() => Move;
            public float GetZoomDelta() => Zoom;
            public float GetRotationDelta() => 0f;
            public bool DoubleClicked() => DoubleClick;
            public bool IsHoldingPrimaryInput() => false;
            public bool IsHoldingMiddleButton() => false;
            public bool Clicked() => false;
        }

        [Fact]
        public void CameraKeysMoveAndZoomTheCameraWhichTiltsWithHeightAndADoubleClickPastTheEdgeFliesToIt() => Play.Run(MoveAndZoom);

        private static IEnumerable<Func<bool>> MoveAndZoom()
        {
            yield return Play.Started;
            GameCamera camera = GameCamera.Active;
            yield return () => !camera.IsMovingToCustomPosition;
            var keys = new Keys { Move = Vector2.right };
            camera.Input = keys;
            Vector3 start = camera.transform.position;
            float pitch = camera.transform.eulerAngles.x;
            yield return Play.Frames(10);
            keys.Move = Vector2.zero;
            Assert.True(camera.transform.position.x > start.x + 10f, start + " to " + camera.transform.position);

            // The zoom key pressed once takes the camera, which starts as low as it goes, up by a tenth of its height range,
            // and the camera looks more steeply down.
            keys.Zoom = 0.1f;
            yield return Play.Frames(1);
            keys.Zoom = 0f;
            yield return Play.Frames(40);
            Assert.True(camera.transform.position.y > start.y + 50f, start + " to " + camera.transform.position);
            Assert.True(camera.transform.eulerAngles.x > pitch + 1f, pitch + " to " + camera.transform.eulerAngles.x);

            // Held forward, the camera stops at the map's edge; backed off, a double click on the ground past the edge flies
            // there, as far as the edge, and the flight ends.
            keys.Move = Vector2.up;
            yield return () => camera.transform.position.z >= camera.Bounds.yMax;
            keys.Move = Vector2.down;
            yield return Play.Frames(2);
            keys.Move = Vector2.zero;
            Assert.True(camera.transform.position.z < camera.Bounds.yMax - 5f, camera.transform.position + " in " + camera.Bounds);
            keys.DoubleClick = true;
            yield return Play.Frames(1);
            keys.DoubleClick = false;
            yield return Play.Frames(60);
            Assert.False(camera.IsMovingToCustomPosition);
            Assert.Equal(camera.Bounds.yMax, camera.transform.position.z, 2);
        }

        [Fact]
        public void LiftingThePauseBlockKeepsADragBlockOnTheCamera() => Play.Run(PauseOverDrag);

        private static IEnumerable<Func<bool>> PauseOverDrag()
        {
            yield return Play.Started;
            GameCamera camera = GameCamera.Active;
            var input = (GameCameraInput)camera.Input;
            // A drag blocks the zoom; a popup pauses the camera over it and closes, and the drag still holds the zoom.
            camera.BlockCameraZoomMovement(GameCameraInput.BlockReason.Drag);
            camera.PauseGameCamera();
            camera.UnpauseGameCamera();
            Assert.True(input.IsZoomBlocked);
            camera.UnblockCameraZoomMovement(GameCameraInput.BlockReason.Drag);
            Assert.False(input.IsZoomBlocked);
        }
    }
}
