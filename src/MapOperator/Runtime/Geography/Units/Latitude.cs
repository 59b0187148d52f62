/*
 * Wraps a latitude in degrees as a read-only double that converts back to double implicitly and
 * prints with invariant culture.
 */
namespace MapOperator.Runtime.Geography.Units
{
    /// <summary>
    /// Latitude in degrees, positive north.
    /// </summary>
    public readonly struct Latitude
    {
        public readonly double Lat;

        public Latitude(double lat)
        {
            Lat = lat;
        }

        public static implicit operator double(Latitude latitude) => latitude.Lat;

        public override string ToString() => Lat.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
