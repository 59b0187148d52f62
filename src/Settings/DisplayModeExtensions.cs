/*
 * Maps each DisplayMode value to a fixed zero-based index: Windowed 0, FullScreen 1, Borderless 2.
 * Any other value, such as an unnamed cast integer, throws ArgumentOutOfRangeException.
 */
namespace Settings
{
    public static class DisplayModeExtensions
    {
        public static int GetIndex(this DisplayMode displayMode)
        {
            switch (displayMode)
            {
                case DisplayMode.Windowed:
                    return 0;
                case DisplayMode.FullScreen:
                    return 1;
                case DisplayMode.Borderless:
                    return 2;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(displayMode), displayMode, null);
            }
        }
    }
}
