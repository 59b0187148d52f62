/*
 * Splits a decimal latitude and longitude into whole degrees, minutes and rounded seconds. For
 * example, 12.5125 gives 12 degrees; 0.5125 times 60 is 30.75, giving 30 minutes; 0.75 times 60
 * gives 45 seconds.
 */
using System;

/// <summary>
/// Converts decimal degrees to degrees, minutes and seconds; the sign stays on the degrees.
/// </summary>
public static class Dms
{
    public static DmsLocation Convert(DecimalLocation location)
    {
        return new DmsLocation
        {
            Latitude = ToPoint(location.Latitude, PointType.Lat),
            Longitude = ToPoint(location.Longitude, PointType.Lon)
        };
    }

    private static DmsPoint ToPoint(decimal value, PointType type)
    {
        decimal abs = Math.Abs(value);
        int degrees = (int)decimal.Truncate(abs);
        decimal minutesValue = (abs - degrees) * 60m;
        int minutes = (int)decimal.Truncate(minutesValue);
        // decimal.Round rounds halves to even, so 30.5 seconds becomes 30.
        int seconds = (int)decimal.Round((minutesValue - minutes) * 60m);
        // Rounding can reach 60 seconds: 10.99999 gives 59 minutes and 59.964 seconds, which
        // rounds to 60 and carries to 11 degrees 0 minutes 0 seconds.
        if (seconds == 60)
        {
            seconds = 0;
            minutes++;
        }

        if (minutes == 60)
        {
            minutes = 0;
            degrees++;
        }

        return new DmsPoint
        {
            Degrees = value < 0 ? -degrees : degrees,
            Minutes = minutes,
            Seconds = seconds,
            Type = type
        };
    }
}
