/*
 * Lists the time speed settings, from Pause to Fast.
 */
namespace Controllers.Time
{
    public enum TimeSpeedType
    {
        Pause,
        Normal,
        Medium,
        Fast
    }
}
