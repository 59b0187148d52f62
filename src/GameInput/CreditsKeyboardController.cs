/*
 * Keyboard handling for the credits window: on each KeyboardUpdate it closes the window if the
 * UICancel action was pressed down in that frame.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace GameInput
{
    public class CreditsKeyboardController : KeyboardControllerBase
    {
        private readonly UI.CreditsWindow _creditsWindow;

        public CreditsKeyboardController(KeyboardControllersManager keyboardControllersManager,
            UI.CreditsWindow creditsWindow) : base(keyboardControllersManager)
        {
            _creditsWindow = creditsWindow;
        }

        public override void KeyboardUpdate()
        {
            // Rewired's GetButtonDown is true only on the frame the button goes down, so holding
            // the key closes the window once.
            if (_player.GetButtonDown("UICancel"))
            {
                _creditsWindow.CloseWindow();
            }
        }
    }
}
