/*
 * Reads the player's input actions each frame during normal gameplay and routes them to time
 * speed, the escape menu, view layers, object rotation, HQ centering, selection groups and the
 * expedition view. The first else-if chain handles pause, speed and the menu toggle on button
 * release. The second chain handles layers, rotation, HQ centering, groups 1–9, next squad and the
 * expedition toggle, mostly on press. Each chain acts on at most one action per frame. Group
 * numbers and next-squad requests are published through events rather than handled here. Modifier
 * key states are refreshed at the end of each processed frame.
 */
using System;
using Expedition;
using GameInput;
using Gameplay.MapLayers;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Gameplay.Units.Player;
using Opencoding.Console;
using ScriptableObjectScripts.UI;
using UI;
using UI.Clock;
using UnityEngine;
using ZenjectExtensions.Installers;
using Zenject;

namespace Controllers
{
    public class GameKeysController : KeyboardControllerBase
    {
        /// <summary>
        /// Raised with a slot number from 1 to 9 when a GetGroup action is pressed. What recalling
        /// a group means is left to listeners.
        /// </summary>
        public Action<int> OnGroupInvoked;
        /// <summary>
        /// Raised with a slot number from 1 to 9 when a SaveGroup action is pressed.
        /// </summary>
        public Action<int> OnGroupCreated;
        public Action OnNextSquadPressed;

        /// <summary>
        /// This switch handles every layer group toggled below: labels, scavenge, UI and structure
        /// outline.
        /// </summary>
        [Inject] private readonly ViewLayerSwitch _scavengeViewLayerSwitch;
        [Inject] private readonly TimeSpeedSetter _timeSpeedSetter;
        [Inject] private readonly EscMenuSwitcher _escMenuSwitcher;
        [Inject] private readonly PlaceableObjectRotator _placeableObjectRotator;
        [Inject] private ExpeditionGridController _expeditionGridController;
        [Inject] private InfoPanelController _infoPanelController;
        [Inject] private ZoomCanvas _zoomCanvas;
        [Inject] private SignalBus _signalBus;
        [Inject] private ResourceDiscardController _resourceDiscardController;

        /// <summary>
        /// These hold the state read at the end of the last processed KeyboardUpdate. They keep
        /// their old values while the game has not started or the debug console is visible, because
        /// the update returns early.
        /// </summary>
        private bool _isShiftPressed;
        private bool _isControlPressed;
        private bool _isAltPressed;
        public bool IsShifPressed => _isShiftPressed;
        public bool IsControlPressed => _isControlPressed;
        public bool IsAltPressed => _isAltPressed;

        /// <summary>
        /// Shift and Control are cleared explicitly, and Alt keeps its default of false.
        /// </summary>
        public GameKeysController(KeyboardControllersManager keyboardControllersManager) : base(keyboardControllersManager)
        {
            _isShiftPressed = false;
            _isControlPressed = false;
        }

        public override void KeyboardUpdate()
        {
            // Nothing is read before the game starts or while the debug console is open, so no
            // action fires and the modifiers are not refreshed.
            if (!GameInitializer.IsGameStarted || DebugConsole.IsVisible)
                return;

            // This chain uses GetButtonUp, so these actions fire on release. Because it is an
            // else-if chain, releasing two of them in the same frame acts only on the one listed
            // first.
            if (_player.GetButtonUp("PauseGame"))
            {
                _timeSpeedSetter.ChangeGameplayPauseState();
                Debug.Log("Player Action - Pressed Button Action: PauseGame");
            }
            else if (_player.GetButtonUp("SetNormalSpeed"))
            {
                _timeSpeedSetter.SetNormalSpeed();
                Debug.Log("Player Action - Pressed Button Action: SetNormalSpeed");
            }
            else if (_player.GetButtonUp("SetFasterSpeed"))
            {
                _timeSpeedSetter.SetMediumSpeed();
                Debug.Log("Player Action - Pressed Button Action: SetFasterSpeed");
            }
            else if (_player.GetButtonUp("SetFastestSpeed"))
            {
                _timeSpeedSetter.SetFastSpeed();
                Debug.Log("Player Action - Pressed Button Action: SetFastestSpeed");
            }
            else if (_player.GetButtonUp("ToggleGameMenu"))
            {
                // Escape first clears the current context. If an info panel is shown or a
                // non-default cursor is active, it resets the cursor, fires a clear-selection
                // signal, closes the panel and clears resource discarding. Only when both are
                // already clear does it open the escape menu. For example, one press closes an
                // open panel and the next press opens the menu.
                if (_infoPanelController.CurrentDisplayedPanel != null || !CursorsManager.IsCursorDefault())
                {
                    CursorsManager.SelectDefaultCursor();
                    _signalBus.Fire<ClearAllSelectedObjectsSignal>();
                    // This branch also runs when only the cursor was non-default, so the panel
                    // passed here can be null.
                    _infoPanelController.CloseCurrentPanel(_infoPanelController.CurrentDisplayedPanel);
                    _resourceDiscardController.Clear();
                }
                else
                {
                    _escMenuSwitcher.SwitchToEscMenu();
                }

                Debug.Log("Player Action - Pressed Button Action: ToggleGameMenu");
            }

            // This chain does not depend on the first, so a speed change and a layer toggle can
            // both happen in one frame. Within this chain, only the first matching action of the
            // frame acts.
            if (_player.GetButtonDown("ToggleLabels"))
            {
                _scavengeViewLayerSwitch.SwitchLayerView(ViewLayerGroupId.LabelsGroup);
                Debug.Log("Player Action - Pressed Button Action: ToggleLabels");
            }
            else if (_player.GetButtonDown("ScavengeView"))
            {
                _scavengeViewLayerSwitch.SwitchLayerView(ViewLayerGroupId.ScavengeGroup);
                Debug.Log("Player Action - Pressed Button Action: ScavengeView");
            }
            else if (_player.GetButtonDown("ToggleUI"))
            {
                _scavengeViewLayerSwitch.SwitchLayerView(ViewLayerGroupId.UIGroup);
                Debug.Log("Player Action - Pressed Button Action: ToggleUI");
            }
            else if (_player.GetButtonDown("StructureOutlineToggle"))
            {
                _scavengeViewLayerSwitch.SwitchLayerView(ViewLayerGroupId.StructureOutlineGroup);
                Debug.Log("Player Action - Pressed Button Action: StructureOutline");
            }
            else if (_player.GetAxis("RotatePlacableObject") > 0)
            {
                _placeableObjectRotator.TryToRotateRight();
                Debug.Log("Player Action - RotateRight");
            }
            else if (_player.GetAxis("RotatePlacableObject") < 0)
            {
                _placeableObjectRotator.TryToRotateLeft();
                Debug.Log("Player Action - RotateLeft");
            }
            else if (_player.GetButtonUp("CenterOnHQ"))
            {
                // Unlike its neighbours in this chain, CenterOnHQ is checked with GetButtonUp, so
                // it fires on release.
                BuildingsController.CenterOnMainHq();
                Debug.Log("Player Action - Pressed Button Action: CenterOnHQ");
            }

            /* Selection group Focus to camera - from 1 to 9 */
            else if (_player.GetButtonDown("GetGroup1"))
            {
                // Group actions are checked after rotation and HQ centering. While the rotation
                // axis is non-zero, a group key pressed in the same frame is ignored.
                OnGroupInvoked?.Invoke(1);
                Debug.Log("Player Action - Pressed Button Action: GetGroup1");
            }

            else if (_player.GetButtonDown("GetGroup2"))
            {
                OnGroupInvoked?.Invoke(2);
                Debug.Log("Player Action - Pressed Button Action: GetGroup2");
            }

            else if (_player.GetButtonDown("GetGroup3"))
            {
                OnGroupInvoked?.Invoke(3);
                Debug.Log("Player Action - Pressed Button Action: GetGroup3");
            }

            else if (_player.GetButtonDown("GetGroup4"))
            {
                OnGroupInvoked?.Invoke(4);
                Debug.Log("Player Action - Pressed Button Action: GetGroup4");
            }

            else if (_player.GetButtonDown("GetGroup5"))
            {
                OnGroupInvoked?.Invoke(5);
                Debug.Log("Player Action - Pressed Button Action: GetGroup5");
            }

            else if (_player.GetButtonDown("GetGroup6"))
            {
                OnGroupInvoked?.Invoke(6);
                Debug.Log("Player Action - Pressed Button Action: GetGroup6");
            }

            else if (_player.GetButtonDown("GetGroup7"))
            {
                OnGroupInvoked?.Invoke(7);
                Debug.Log("Player Action - Pressed Button Action: GetGroup7");
            }

            else if (_player.GetButtonDown("GetGroup8"))
            {
                OnGroupInvoked?.Invoke(8);
                Debug.Log("Player Action - Pressed Button Action: GetGroup8");
            }

            else if (_player.GetButtonDown("GetGroup9"))
            {
                OnGroupInvoked?.Invoke(9);
                Debug.Log("Player Action - Pressed Button Action: GetGroup9");
            }

            /* Selection group Add to group - from 1 to 9 */
            else if (_player.GetButtonDown("SaveGroup1"))
            {
                // Saving uses separate actions from recalling. If one frame reports both GetGroupN
                // and SaveGroupN, only the recall fires, because it is checked earlier in the
                // chain.
                OnGroupCreated?.Invoke(1);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup1");
            }

            else if (_player.GetButtonDown("SaveGroup2"))
            {
                OnGroupCreated?.Invoke(2);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup2");
            }

            else if (_player.GetButtonDown("SaveGroup3"))
            {
                OnGroupCreated?.Invoke(3);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup3");
            }

            else if (_player.GetButtonDown("SaveGroup4"))
            {
                OnGroupCreated?.Invoke(4);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup4");
            }

            else if (_player.GetButtonDown("SaveGroup5"))
            {
                OnGroupCreated?.Invoke(5);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup5");
            }

            else if (_player.GetButtonDown("SaveGroup6"))
            {
                OnGroupCreated?.Invoke(6);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup6");
            }

            else if (_player.GetButtonDown("SaveGroup7"))
            {
                OnGroupCreated?.Invoke(7);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup7");
            }

            else if (_player.GetButtonDown("SaveGroup8"))
            {
                OnGroupCreated?.Invoke(8);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup8");
            }

            else if (_player.GetButtonDown("SaveGroup9"))
            {
                OnGroupCreated?.Invoke(9);
                Debug.Log("Player Action - Pressed Button Action: SaveGroup9");
            }

            else if (_player.GetButtonDown("SelectNextSquad"))
            {
                // Only a signal is raised; the listener chooses which squad comes next.
                OnNextSquadPressed?.Invoke();
                Debug.Log("Player Action - Pressed Button Action: SelectNextSquad");
            }

            /* ExpeditionView */
            else if (_player.GetButtonDown("ExpeditionViewToggle"))
            {
                // The view and the zoom canvas button are flipped independently. The view follows
                // ExpeditionView.Active, and the button follows its own Selected flag.
                _expeditionGridController.SetExpeditionState(!ExpeditionView.Active);
                if (_zoomCanvas.ExpeditionBtn.Selected)
                    _zoomCanvas.ExpeditionBtn.UnSelect();
                else _zoomCanvas.ExpeditionBtn.Select();
                Debug.Log("Player Action - Pressed Button Action: ExpeditionViewToggle");
            }
            
            // These modifier logs sit outside both chains, so they run on any processed frame,
            // whatever else matched.
            if (_player.GetButtonDown("ClickModifier2"))
                Debug.Log("Player Action - Pressed Button Action: ClickModifier2 (Shift)");
            
            if (_player.GetButtonDown("ClickModifier1"))
                Debug.Log("Player Action - Pressed Button Action: ClickModifier1 (Control)");
            
            if (_player.GetButtonDown("ClickModifier3"))
                Debug.Log("Player Action - Pressed Button Action: ClickModifier3 (Alt)");

            // GetButton reports held state, so each flag stays true for every frame the key is
            // down, not only the frame it was pressed.
            _isShiftPressed = _player.GetButton("ClickModifier2");
            _isControlPressed = _player.GetButton("ClickModifier1");
            _isAltPressed = _player.GetButton("ClickModifier3");
           
        }
    }
}
