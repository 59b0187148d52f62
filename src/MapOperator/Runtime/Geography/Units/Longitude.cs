/*
 * Wraps a longitude in degrees as a read-only double that converts back to double implicitly and
 * prints with invariant culture.
 */
namespace MapOperator.Runtime.Geography.Units
{
    /// <summary>
    /// Longitude in degrees, positive east.
    /// </summary>
    public readonly struct Longitude
    {
        public readonly double Lon;

        public Longitude(double lon)
        {
            Lon = lon;
        }

        public static implicit operator double(Longitude longitude) => longitude.Lon;

        public override string ToString() => Lon.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
