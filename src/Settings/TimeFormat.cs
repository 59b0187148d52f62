/*
 * Clock format, H24 or H12, with H24 as the zero default.
 */
namespace Settings
{
    public enum TimeFormat
    {
        H24,
        H12
    }
}
