// Stand-in for Rewired's ControllerType: the kind of controller.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }
}
