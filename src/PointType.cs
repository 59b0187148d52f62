/// <summary>
/// Marks a coordinate as latitude or longitude.
/// </summary>
public enum PointType
{
    Lat,
    Lon,
}
