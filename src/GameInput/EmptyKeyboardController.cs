/*
 * Keyboard controller that ignores all keys. The manager keeps one as its fallback, and opening
 * the customization screen selects it.
 */
namespace GameInput
{
    public class EmptyKeyboardController : KeyboardControllerBase
    {
        public EmptyKeyboardController(KeyboardControllersManager keyboardControllersManager) : base(keyboardControllersManager)
        {
        }

        public override void KeyboardUpdate()
        {
        }
    }
}
