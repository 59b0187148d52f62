/*
 * Keyboard handler for the HQ selection phase: while the game has started and the debug console is
 * hidden, releasing ToggleGameMenu switches to the escape menu.
 */
using GameInput;
using Opencoding.Console;
using ZenjectExtensions.Installers;

namespace Controllers
{
    public class HqSelectionKeyboardController : KeyboardControllerBase
    {
        private readonly EscMenuSwitcher _escMenuSwitcher;

        public HqSelectionKeyboardController(KeyboardControllersManager keyboardControllersManager, EscMenuSwitcher escMenuSwitcher) : base(
            keyboardControllersManager)
        {
            _escMenuSwitcher = escMenuSwitcher;
        }

        public override void KeyboardUpdate()
        {
            if (!GameInitializer.IsGameStarted || DebugConsole.IsVisible)
            {
                return;
            }

            // GetButtonUp fires on release, so the switch happens once per press.
            if (_player.GetButtonUp("ToggleGameMenu"))
            {
                _escMenuSwitcher.SwitchToEscMenu();
            }
        }
    }
}
