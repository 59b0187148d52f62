/*
 * Reads camera input for Rewired player 0 and gates four channels separately: keyboard movement,
 * keyboard rotation, zoom and mouse movement. Each channel has its own flags field of block
 * reasons. Block adds a reason's bit, Unblock flips it back, and Set replaces the whole field. A
 * channel counts as blocked while any bit is set. The getters return a neutral value while a
 * channel is blocked or the debug console is visible. Zoom is also held at zero while the
 * expedition view is active.
 */
using System;
using Expedition;
using GameInput;
using Opencoding.Console;
using Rewired;
using TileMapSystemCamera.Input;
using UnityEngine;

namespace Cameras
{

    public class GameCameraInput : ITmsCameraInput
    {
        private const int PlayerId = 0;
        private const float FastMultiplier = 3f;


        private Player _player;
        /// <summary>
        /// Fixed position handed out instead of the real cursor while the debug console is visible;
        /// it is never written to the cache.
        /// </summary>
        private readonly Vector2 _blockedMouseInput = new Vector2(20, 20);

        private BlockReason _movementKeyboardBlockReason;
        private BlockReason _rotateKeyboardBlockReason;
        private BlockReason _zoomBlockReason;
        private BlockReason _movementMouseBlockReason;

        public GameCameraInput() => 
            _player = ReInput.players.GetPlayer(PlayerId);

        /// <summary>
        /// Block calls OR the bit in, so blocking the same reason twice still leaves a single bit
        /// set.
        /// </summary>
        public void BlockCameraMovementKeyboard(BlockReason reason) => 
            _movementKeyboardBlockReason |= reason;

        /// <summary>
        /// XOR flips the bits, so each Unblock must follow a Block of the same reason. Unblocking a
        /// reason that is not set would turn it on.
        /// </summary>
        public void UnblockCameraMovementKeyboard(BlockReason reason) => 
            _movementKeyboardBlockReason ^= reason;

        public void BlockCameraRotateKeyboard(BlockReason reason) => 
            _rotateKeyboardBlockReason |= reason;

        public void UnblockCameraRotateKeyboard(BlockReason reason) => 
            _rotateKeyboardBlockReason ^= reason;

        public void BlockCameraMovementMouse(BlockReason reason) => 
            _movementMouseBlockReason |= reason;

        public void UnblockCameraMovementMouse(BlockReason reason) => 
            _movementMouseBlockReason ^= reason;

        public void BlockCameraZoom(BlockReason reason) => 
            _zoomBlockReason |= reason;

        public void UnblockCameraZoom(BlockReason reason) => 
            _zoomBlockReason ^= reason;

        /// <summary>
        /// The Set methods overwrite every reason at once. They are the way to clear a channel
        /// entirely, for example by passing None.
        /// </summary>
        public void SetZoomBlockReason(BlockReason blockReason) => 
            _zoomBlockReason = blockReason;

        public void SetMovementKeyboardBlockReason(BlockReason blockReason) => 
            _movementKeyboardBlockReason = blockReason;

        public void SetRotateKeyboardBlockReason(BlockReason blockReason) => 
            _rotateKeyboardBlockReason = blockReason;

        public void SetMovementMouseBlockReason(BlockReason blockReason) => 
            _movementMouseBlockReason = blockReason;

        public bool IsMovementKeyboardBlocked => 
            _movementKeyboardBlockReason != BlockReason.None;

        public bool IsRotateKeyboardBlocked => 
            _rotateKeyboardBlockReason != BlockReason.None;

        public bool IsZoomBlocked => 
            _zoomBlockReason != BlockReason.None;

        public bool IsMovementMouseBlocked => 
            _movementMouseBlockReason != BlockReason.None;

        /// <summary>
        /// Last real mouse position. It is refreshed only when keyboard movement is unblocked and
        /// the console is hidden.
        /// </summary>
        private Vector2 _recentMousePosition;

        /// <summary>
        /// Checks the keyboard-movement block, not the mouse block, and returns the cached position
        /// so the cursor appears frozen. The console check comes second, so a keyboard block takes
        /// precedence over the fixed console position.
        /// </summary>
        public Vector2 GetMousePosition()
        {
            if (IsMovementKeyboardBlocked)
            {
                return _recentMousePosition;
            }

            if (DebugConsole.IsVisible)
            {
                return _blockedMouseInput;
            }

            _recentMousePosition = Input.mousePosition;
            return _recentMousePosition;
        }

        public Vector2 GetMovementDirection()
        {
            if (IsMovementKeyboardBlocked || DebugConsole.IsVisible)
            {
                return Vector2.zero;
            }
            
            // The fast axes win whenever either one is non-zero, and both of them are scaled. For
            // example, fast horizontal 0.5 with fast vertical 0 gives (1.5, 0).
            if (_player.GetAxis("MoveCameraHorizontalFast") != 0 || _player.GetAxis("MoveCameraVerticalFast") != 0)
            {
                return new Vector2(
                    _player.GetAxis("MoveCameraHorizontalFast") * FastMultiplier,
                    _player.GetAxis("MoveCameraVerticalFast") * FastMultiplier);
            }

            return new Vector2(
                _player.GetAxis("MoveCameraHorizontal"),
                _player.GetAxis("MoveCameraVertical"));
        }

        public float GetZoomDelta()
        {
            if (IsZoomBlocked || ExpeditionView.Active || DebugConsole.IsVisible)
            {
                return 0f;
            }
            
            // The axis is negated and scaled by 0.1, so a ZoomChange of 1 gives -0.1 and a
            // ZoomChange of -1 gives 0.1.
            return -_player.GetAxis("ZoomChange") * 0.1f;
        }

        public float GetRotationDelta()
        {
            if (IsRotateKeyboardBlocked || DebugConsole.IsVisible)
            {
                return 0;
            }

            return _player.GetAxis("RotateCamera");
        }

        /// <summary>
        /// Returns false without consuming the double click when the game cursor has an object
        /// under it or is over UI. Otherwise it consumes the click even if mouse movement is
        /// blocked, and only then reports the block as false.
        /// </summary>
        public bool DoubleClicked()
        {
            if (CursorsManager.DoubleClickedPrimary)
            {
                if (CursorsManager.CurrentCursor is GameCursor gameCursor)
                {
                    if (gameCursor.HaveObjectUnderPoint() || gameCursor.StopUpdateOverUI())
                    {
                        return false;
                    }

                    CursorsManager.ConsumeDoubleClick();
                    

                    if (IsMovementMouseBlocked)
                    {
                        return false;
                    }
                    
                    return true;    
                }
            }

            return false;
        }

        public bool IsHoldingPrimaryInput()
        {
            if (IsMovementMouseBlocked)
            {
                return false;
            }
            
            return _player.GetButton("PrimaryAction");
        }

        public bool IsHoldingMiddleButton()
        {
            if (IsMovementMouseBlocked)
            {
                return false;
            }

            return _player.GetButton("ThirdAction");
        }

        /// <summary>
        /// Not gated by any block reason or by the console; this reports a press of either button
        /// on the current frame.
        /// </summary>
        public bool Clicked()
        {
            return _player.GetButtonDown("PrimaryAction") || _player.GetButtonDown("ThirdAction");
        }
        
        #region Subclasses

        /// <summary>
        /// Each reason has a bit of its own, so blocking or unblocking one reason leaves the others
        /// as they are.
        /// </summary>
        [Flags]
        public enum BlockReason
        {
            None = 0,
            Drag = 1,
            PointerOverUi = 2,
            LoadingScreen = 16,
            BuildingNameEdit = 4,
            Pause = 32,
            ExpeditionView = 64,
            CenterCamera = 8,

        }
        #endregion
    }
}
