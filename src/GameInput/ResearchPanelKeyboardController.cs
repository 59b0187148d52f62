/*
 * While this controller is active, releasing ToggleGameMenu closes the research canvas's current
 * panel.
 */
using Gameplay.Research.UI;

namespace GameInput
{
    public class ResearchPanelKeyboardController : KeyboardControllerBase
    {
        private ResearchCanvas _researchCanvas;
        public ResearchPanelKeyboardController(ResearchCanvas researchCanvas, KeyboardControllersManager keyboardControllersManager) : base(keyboardControllersManager)
        {
            _researchCanvas = researchCanvas;
        }

        public override void KeyboardUpdate()
        {
            // Acts on release, which GetButtonUp reports for a single frame only.
            if (_player.GetButtonUp("ToggleGameMenu"))
            {
                _researchCanvas.CloseCurrentPanel();
            }
        }
    }
}
