/*
 * Elements an input tip can show: mouse buttons, scroll, keys and mouse icons.
 */
namespace ScriptableObjectScripts.InputTips
{
    public enum InputTipElementType
    {
        LeftClick,
        RightClick,
        WheelClick,
        Scroll,
        PressKey,
        TwoKeysOr,
        RotateMouseIcon,
        SelectAreaMouseIcon,
        PlaceManyIcon
    }
}
