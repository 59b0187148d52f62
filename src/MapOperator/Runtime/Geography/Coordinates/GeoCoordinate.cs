/*
 * Holds a latitude and longitude pair. It is written to JSON as an object with "lat" and "lon"
 * numbers and read back through the private two-double constructor.
 */
using System.Globalization;
using MapOperator.Runtime.Geography.Units;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Geography.Coordinates
{
    /// <summary>
    /// A geographic position in degrees (WGS84).
    /// </summary>
    public readonly struct GeoCoordinate
    {
        [JsonIgnore] public Longitude Longitude { get; }
        [JsonIgnore] public Latitude Latitude { get; }

        /// <summary>
        /// The typed properties are ignored for JSON, and these private getters put the raw degrees
        /// under the short keys instead.
        /// </summary>
        [JsonProperty("lat")] private double Lat => Latitude.Lat;
        [JsonProperty("lon")] private double Lon => Longitude.Lon;

        public GeoCoordinate(Longitude longitude, Latitude latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        /// <summary>
        /// Json.NET matches the parameter names to the "lat" and "lon" keys. This constructor takes
        /// latitude first, while the public one takes longitude first.
        /// </summary>
        [JsonConstructor]
        private GeoCoordinate(double lat, double lon) : this(new Longitude(lon), new Latitude(lat))
        {
        }

        public override string ToString()
        {
            // Prints latitude before longitude with six decimals in invariant culture, for example
            // "52.520000, 13.405000", so the separator is always a dot.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", Latitude.Lat, Longitude.Lon);
        }
    }
}
