/*
 * While this controller is active, releasing ToggleGameMenu opens the Esc menu through
 * EscMenuSwitcher.
 */
using Controllers;

namespace GameInput
{
    public class TransmissionKeyboardController : KeyboardControllerBase
    {
        private readonly EscMenuSwitcher _escMenuSwitcher;

        public TransmissionKeyboardController(KeyboardControllersManager keyboardControllersManager, EscMenuSwitcher escMenuSwitcher):base(keyboardControllersManager)
        {
            _escMenuSwitcher = escMenuSwitcher;
        }

        public override void KeyboardUpdate()
        {
            // GetButtonUp is true only on the frame of release, so one press triggers the switch
            // once.
            if (_player.GetButtonUp("ToggleGameMenu"))
            {
                _escMenuSwitcher.SwitchToEscMenu();
            }
        }
    }
}
