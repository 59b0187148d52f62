/*
 * Keyboard controller that registers with the manager through its base constructor; its per-frame
 * update does nothing.
 */
using GameInput;

public class CityChoiceKeysController : KeyboardControllerBase
{
    public CityChoiceKeysController(KeyboardControllersManager keyboardControllersManager) : base(keyboardControllersManager)
    {
    }

    public override void KeyboardUpdate()
    {
    }
}
