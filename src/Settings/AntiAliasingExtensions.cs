/*
 * Maps each AntiAliasing value to a fixed zero-based index, from Off at 0 up to Eight at 3.
 */
namespace Settings
{
    public static class AntiAliasingExtensions
    {
        public static int GetIndex(this AntiAliasing antiAliasing)
        {
            switch (antiAliasing)
            {
                case AntiAliasing.Off:
                    return 0;
                case AntiAliasing.Two:
                    return 1;
                case AntiAliasing.Four:
                    return 2;
                case AntiAliasing.Eight:
                    return 3;
                default:
                    // Any value outside the four named cases, such as a cast integer, throws
                    // instead of getting an index.
                    throw new System.ArgumentOutOfRangeException(nameof(antiAliasing), antiAliasing, null);
            }
        }
    }
}
