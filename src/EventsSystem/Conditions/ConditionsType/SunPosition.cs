/*
 * Sun moments a condition can refer to: sunrise, sunset and highest hour.
 */
namespace EventsSystem.Conditions.ConditionsType
{
    public enum SunPosition
    {
        Sunrise,
        Sunset,
        HighestSunPositionHour
    }
}
