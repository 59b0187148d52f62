/*
 * Base for keyboard input modes. Constructing one registers it with KeyboardControllersManager
 * under its concrete type and binds Rewired player 0. It also enables the Rewired map and layout
 * rule sets that match the system keyboard layout. Dispose removes it again. Subclasses poll the
 * player in KeyboardUpdate, which the manager calls only on the active controller.
 */
using Rewired;
using System;
using System.Globalization;

namespace GameInput
{
    public abstract class KeyboardControllerBase: IDisposable
    {
        private const int PlayerId = 0;
        
        protected readonly KeyboardControllersManager KeyboardControllersManager;
        
        protected Player _player;
        
        public KeyboardControllerBase(KeyboardControllersManager keyboardControllersManager)
        {
            KeyboardControllersManager = keyboardControllersManager;
            // Runs before the subclass constructor body, so the controller is registered before
            // its own fields are assigned. A second instance of the same type throws from
            // Dictionary.Add.
            KeyboardControllersManager.AddKeyboard(this);
            _player = ReInput.players.GetPlayer(PlayerId);
            // The switch only turns rule sets on and never disables any, and every new controller
            // applies the selection again.
            switch (CultureInfo.CurrentCulture.KeyboardLayoutId)
            {
                case 1031:
                    //QWERTZ (German)
                    _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "German").enabled = true;
                    _player.controllers.maps.layoutManager.ruleSets.Find(item => item .tag == "QWERTZ").enabled = true;
                    break;
                case 1036:
                    //AZERTY (French)
                    _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "French").enabled = true;
                    _player.controllers.maps.layoutManager.ruleSets.Find(item => item .tag == "AZERTY").enabled = true;
                    break;
                // This layout ID enables no extra rule sets before Apply.
                case 1151:
                    break;
                default:
                    _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "Default").enabled = true;
                    _player.controllers.maps.layoutManager.ruleSets.Find(item => item .tag == "Default").enabled = true;
                    break;
            }

            // Apply makes the newly enabled rule sets take effect, layout rules first and then map
            // enabling.
            _player.controllers.maps.layoutManager.Apply();
            _player.controllers.maps.mapEnabler.Apply();
        }

        public abstract void KeyboardUpdate();

        public void Dispose()
        {
            KeyboardControllersManager.RemoveKeyboard(this);
        }
    }
}
