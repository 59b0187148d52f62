/*
 * Window mode: windowed, full screen or borderless.
 */
namespace Settings
{
    public enum DisplayMode
    {
        Windowed,
        FullScreen,
        Borderless
    }
}
