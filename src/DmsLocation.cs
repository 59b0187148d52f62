/// <summary>
/// Location that contains two DMS points
/// </summary>
public class DmsLocation
{
    public DmsPoint Latitude { get; set; }
    public DmsPoint Longitude { get; set; }

    /// <summary>
    /// Latitude first, then longitude, each in DmsPoint form.
    /// </summary>
    public override string ToString() => $"{Latitude}, {Longitude}";
}
