/*
 * Holds the single active cursor mode for the game and feeds it mouse input every frame. Selection
 * state is static, so any code can swap cursors through SelectCursor. SelectCursor tells the old
 * cursor it is deselected, remembers it as the previous cursor and selects the new one. Pause and
 * Unpause use that memory to park the empty cursor and return from it. Update reads Rewired player
 * 0 and tracks double clicks. It then handles a drag, holds input back while the pointer is over
 * UI, or forwards press, hold and release calls with elapsed times to the current cursor.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Research.UI;
using Gameplay.Units.Cursors;
using Rewired;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UI;
using UI.Tooltips;

namespace GameInput
{
    using Interfaces;

    public sealed class CursorsManager : MonoBehaviour
    {
        /// <summary>
        /// Shared instances. IsCursorEmpty and IsCursorDefault compare against these exact objects,
        /// so a different EmptyCursor instance would not count as empty.
        /// </summary>
        static readonly DefaultGameCursor DefaultGameCursor = new();
        static readonly EmptyCursor EmptyCursor = new();

        private const float _CLICK_DELAY = 0.3f;
        private const int PlayerId = 0;

        private static int s_clicked;
        private static float s_clickTime;

        /// <summary>
        /// Time.time of the last press of each button, used to pass hold and release durations to
        /// the cursor.
        /// </summary>
        private float _clickedPrimaryAt;
        private float _clickedSecondaryAt;

        /// <summary>
        /// Set when a button is held while input is held back. A press that began over UI then
        /// stays ignored until every button is up, even if the pointer leaves the UI.
        /// </summary>
        private static bool  _blockUntilMouseReleased;
        private static bool  _inDragState;
        private static ICursor _previousCursor;

        public static bool DoubleClickedPrimary { private set; get; }

        public static ICursor CurrentCursor { get; private set; }

        private          Player  _player;
        private          bool    _isPaused;
        private static Texture2D _defaultCursorIcon;
        private static Texture2D _exchangeCursorIcon;

        private void Awake()
        {
            CurrentCursor = DefaultGameCursor;
            _player       = ReInput.players.GetPlayer(PlayerId);
        }

        /// <summary>
        /// Runs once on load with no instance, so the default and exchange icons can load before any
        /// cursor is selected. Until a load completes its icon field is null.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void InitDefaultCursor()
        {
            Addressables.LoadAssetAsync<Texture2D>("Default_Cursor").Completed += InitDefaultCursorIcon;
            Addressables.LoadAssetAsync<Texture2D>("Exchange_Cursor").Completed += InitExchangeCursorIcon;
        }

        private static void InitDefaultCursorIcon(AsyncOperationHandle<Texture2D> obj)
        {
            _defaultCursorIcon = obj.Result;
        }

        private static void InitExchangeCursorIcon(AsyncOperationHandle<Texture2D> obj)
        {
            _exchangeCursorIcon = obj.Result;
        }

        public static void SelectDefaultCursor()
        {
            SelectCursor(DefaultGameCursor,false);
            SetDefaultCursorIcon();
        }

        public static void SelectEmptyCursor()
        {
            SelectCursor(EmptyCursor,false);
            SetDefaultCursorIcon();
        }

        public static bool IsCursorEmpty()
        {
            return CurrentCursor == EmptyCursor;
        }
        public static bool IsCursorDefault()
        {
            return CurrentCursor == DefaultGameCursor;
        }

        public static void SetDefaultCursorIcon()
        {
            Cursor.SetCursor(_defaultCursorIcon, Vector2.zero, CursorMode.Auto);
        }
        public static void SetExchangeCursorIcon()
        {
            Cursor.SetCursor(_exchangeCursorIcon, Vector2.zero, CursorMode.Auto);
        }

        /// <summary>
        /// Does nothing when there is no previous cursor, when a SquadCursor is current, or when
        /// the previous cursor is the empty one, so this never reselects the empty cursor.
        /// </summary>
        public static void SelectPreviousCursor()
        {
            if (_previousCursor == null ||
                CurrentCursor is SquadCursor || _previousCursor == EmptyCursor)
            {
                return;
            }
            
            SelectCursor(_previousCursor,false);
        }

        public static void SetDragState(bool state)
        {
            _inDragState = state;
        }

        /// <summary>
        /// Order matters: the outgoing cursor's OnDeselected sees the incoming one before
        /// CurrentCursor changes. Reselecting the current cursor makes it its own previous cursor.
        /// Clearing the block lets the new cursor receive input from the next frame unless it
        /// reports that it is over UI.
        /// </summary>
        public static void SelectCursor(ICursor cursor, bool closeCurrentInfoPanel = true)
        {
            if (closeCurrentInfoPanel)
            {
                InfoPanelController.Instance.CloseCurrentPanel(InfoPanelController.Instance.CurrentDisplayedPanel);
            }

            _previousCursor = CurrentCursor;

            CurrentCursor.OnDeselected(cursor);
            CurrentCursor = cursor;
            CurrentCursor.OnSelected();
            _blockUntilMouseReleased = false;
        }

        /// <summary>
        /// Zeroing the click count makes DoubleClicked return false for the rest of the
        /// double-click window, so one double click is acted on only once.
        /// </summary>
        public static void ConsumeDoubleClick()
        {
            UnityEngine.Debug.Log("Double click consumed");
            s_clicked = 0;
        }

        public static bool IsCursorSelected(ICursor cursor)
        {
            return CurrentCursor == cursor;
        }

        /// <summary>
        /// SelectEmptyCursor records the active cursor as previous, and Unpause restores it if the
        /// empty cursor is still current.
        /// </summary>
        public void Pause()
        {
            SelectEmptyCursor();
            _isPaused = true;
        }

        public void Unpause()
        {
            if (IsCursorEmpty())
            {
                SelectPreviousCursor();
            }

            _isPaused = false;
        }

        private void OnDrawGizmos()
        {
            CurrentCursor.OnDrawGizmo();
        }

        private void Update()
        {
            if (_isPaused)
            {
                return;
            }
            
            // Computed before the drag and UI checks, so DoubleClickedPrimary stays current even
            // on frames when the cursor receives no calls.
            DoubleClickedPrimary = DoubleClicked();

            bool primaryButtonHold   = _player.GetButton("PrimaryAction");
            bool secondaryButtonHold = _player.GetButton("SecondaryAction");

            // While dragging, only the secondary release is reported and the cursor's own
            // callbacks are skipped.
            if (_inDragState)
            {
                HandleDragState();
                return;
            }

            // EmptyCursor always returns true here, so while it is selected no button calls reach
            // any cursor.
            if (_blockUntilMouseReleased || CurrentCursor.StopUpdateOverUI())
            {
                if (primaryButtonHold || secondaryButtonHold)
                {
                    _blockUntilMouseReleased = true;
                }
                
                if (!primaryButtonHold && !secondaryButtonHold)
                {
                    _blockUntilMouseReleased = false;
                }
                return;
            }
            
            CurrentCursor.OnUpdate();

            if (_player.GetButtonDown("PrimaryAction"))
            {
                _clickedPrimaryAt = Time.time;
                CurrentCursor.OnPressedPrimary();
            }

            // Hold time is measured from the last recorded press, so on the press frame itself it
            // is zero.
            if (primaryButtonHold)
            {
                CurrentCursor.OnHoldPrimary(Time.time - _clickedPrimaryAt);
            }

            if (_player.GetButtonUp("PrimaryAction"))
            {
                CurrentCursor.OnReleasedPrimary(Time.time - _clickedPrimaryAt);
            }

            if (_player.GetButtonDown("SecondaryAction"))
            {
                _clickedSecondaryAt = Time.time;
                CurrentCursor.OnPressedSecondary();
            }

            if (secondaryButtonHold)
            {
                CurrentCursor.OnHoldSecondary();
            }

            if (_player.GetButtonUp("SecondaryAction"))
            {
                CurrentCursor.OnReleasedSecondary(Time.time - _clickedSecondaryAt);
            }
        }

        private void HandleDragState()
        {
            if (_player.GetButtonDown("SecondaryAction"))
            {
                _clickedSecondaryAt = Time.time;
                
            }

            if (_player.GetButtonUp("SecondaryAction"))
            {
                if (CurrentCursor is GameCursor gameCursor)
                {
                    gameCursor.OnReleaseSecondary?.Invoke();
                }
            }
            
        }

        /// <summary>
        /// Counts primary presses inside a window opened by the first press. Example: presses at
        /// 1.0 s and 1.2 s give a count of 2, and 0.2 s &lt; 0.3 s, so it returns true on that
        /// frame and every frame until 1.3 s. A press at 1.5 s raises the count but returns false,
        /// and after 1.6 s the count resets to 0.
        /// </summary>
        private bool DoubleClicked()
        {
            if (Time.time - s_clickTime > _CLICK_DELAY*2)
            {
                s_clicked = 0;
            }

            if (_player.GetButtonDown("PrimaryAction"))
            {
                s_clicked++;

                if (s_clicked == 1)
                {
                    s_clickTime = Time.time;
                }
            }

            if (s_clicked > 1 && Time.time - s_clickTime < _CLICK_DELAY)
            {
                return true;
            }

            return false;
        }
    }
}
