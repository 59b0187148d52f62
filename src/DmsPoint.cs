using System;

/// <summary>
/// Coordinate in Degrees, Minutes, Seconds format
/// </summary>
public class DmsPoint
{
    public int Degrees { get; set; }
    public int Minutes { get; set; }
    public int Seconds { get; set; }
    public PointType Type { get; set; }

    /// <summary>
    /// The hemisphere letter comes only from the sign of Degrees, e.g. latitude -33 prints "33º…S".
    /// Minutes and Seconds print as stored.
    /// </summary>
    public override string ToString() =>
        $"{Math.Abs(Degrees)}º{Minutes}'{Seconds}{(Type == PointType.Lat ? Degrees < 0 ? "S" : "N" : Degrees < 0 ? "W" : "E")}";
}
