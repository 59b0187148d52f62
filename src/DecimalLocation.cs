/// <summary>
/// Decimal coordinate format
/// </summary>
public class DecimalLocation
{
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
    /// <summary>
    /// Five decimals in the current culture, e.g. "52.12345, 21.00001".
    /// </summary>
    public override string ToString() => $"{Latitude:f5}, {Longitude:f5}";
}
