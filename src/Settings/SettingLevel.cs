/*
 * General setting level: off, low, medium or high.
 */
namespace Settings
{
    public enum SettingLevel
    {
        Off,
        Low,
        Medium,
        High
    }
}
