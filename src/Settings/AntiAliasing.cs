/*
 * Anti-aliasing levels off, two, four or eight; the member values are 0 to 3, not sample counts.
 */
namespace Settings
{
    public enum AntiAliasing
    {
        Off,
        Two,
        Four,
        Eight,
    }
}
