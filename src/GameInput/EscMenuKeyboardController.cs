/*
 * Handles the escape key while the Esc menu is up. A release of ToggleGameMenu first closes an
 * open child panel and returns to gameplay only when none is open, so each press steps back one
 * level.
 */
using UI;

namespace GameInput
{
    public class EscMenuKeyboardController : KeyboardControllerBase
    {
        private readonly Controllers.EscMenuSwitcher _escMenuSwitcher;
        private readonly EscMenuCanvas _escMenuCanvas;

        public EscMenuKeyboardController(Controllers.EscMenuSwitcher escMenuSwitcher, EscMenuCanvas escMenuCanvas, KeyboardControllersManager keyboardControllersManager) : base(keyboardControllersManager)
        {
            _escMenuCanvas = escMenuCanvas;
            _escMenuSwitcher = escMenuSwitcher;
        }

        public override void KeyboardUpdate()
        {
            // GetButtonUp is true only on the frame of release, so each press is handled once.
            if (_player.GetButtonUp("ToggleGameMenu"))
            {
                if (_escMenuCanvas.IsChildPanelOpen)
                {
                    _escMenuCanvas.HideChildPanel();
                }
                else
                {
                    _escMenuSwitcher.SwitchToGameplay();
                }
            }
        }
    }
}
