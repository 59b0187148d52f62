/*
 * Moves the game between gameplay and the escape menu by coordinating pause state, the active
 * keyboard controller, view layers, gameplay UI and tooltips. SwitchToEscMenu pauses the UI,
 * routes keys to the menu controller, and hides every layer and gameplay element before showing
 * the menu panel. SwitchToGameplay reverses these steps. PrepareToSnapshot restores the gameplay
 * view so it can be captured, and HandleAfterSnapshot hides it again, returning to the menu's
 * hidden state.
 */
using Controllers.Pausing;
using GameInput;
using Gameplay.MapLayers;
using UI;
using UI.Tooltips;

namespace Controllers
{
    public class EscMenuSwitcher
    {
        private readonly EscMenuCanvas _escMenuCanvas;
        private readonly PauseController _pauseController;
        private readonly ViewLayerSwitch _viewLayerSwitch;
        private readonly KeyboardControllersManager _keyboardControllersManager;
        private readonly GameplayUiManager _gameplayUiManager;
        private readonly HqSetterController _hqSetterController;
        
        public EscMenuSwitcher(EscMenuCanvas escapeMenuCanvas,
            PauseController pauseController,
            KeyboardControllersManager keyboardControllersManager,
            ViewLayerSwitch viewLayerSwitch,
            GameplayUiManager gameplayUiManager,
            HqSetterController hqSetterController)
        {
            _escMenuCanvas = escapeMenuCanvas;
            _pauseController = pauseController;
            _keyboardControllersManager = keyboardControllersManager;
            _viewLayerSwitch = viewLayerSwitch;
            _gameplayUiManager = gameplayUiManager;
            _hqSetterController = hqSetterController;
            // Registers this switcher with the canvas during construction, so the canvas holds a
            // reference it can call back into.
            _escMenuCanvas.SetSwitcher(this);
        }

        public void SwitchToEscMenu()
        {
            _pauseController.PauseUI();
            _keyboardControllersManager.SetKeyboardController<EscMenuKeyboardController>();
            // Layers are hidden before the menu shows. ShowPreviousLayers later relies on the
            // switch to restore whatever was visible before this call.
            _viewLayerSwitch.HideAllLayers(true);
            _gameplayUiManager.HideAllElements();
            _escMenuCanvas.ShowPanel();
            _escMenuCanvas.OnChildPanelClose();
            TooltipManager.Instance.HideAll();
        }

        public void SwitchToGameplay()
        {
            _escMenuCanvas.Hide(false);
            _pauseController.UnpauseUI();
            SetKeyboardController();
            _viewLayerSwitch.ShowPreviousLayers();
            _gameplayUiManager.UpdateCanvasesVisibility();
        }

        public void PrepareToSnapshot()
        {
            _viewLayerSwitch.ShowPreviousLayers();
            _gameplayUiManager.UpdateCanvasesVisibility();
        }

        public void HandleAfterSnapshot()
        {
            _viewLayerSwitch.HideAllLayers(true);
            _gameplayUiManager.HideAllElements();
        }

        /// <summary>
        /// Keyboard control returns to the controller that matches the state the player left. That
        /// is HQ selection with the adapted HQ cursor if a selection is still in progress, and
        /// normal game keys otherwise.
        /// </summary>
        private void SetKeyboardController()
        {
            if (_hqSetterController.IsSelecting)
            {
                _keyboardControllersManager.SetKeyboardController<HqSelectionKeyboardController>();
                _hqSetterController.EnableAdaptHqCursor();
            }
            else
            {
                _keyboardControllersManager.SetKeyboardController<GameKeysController>();
            }
        }
    }
}
