using System;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Geography.Coordinates
{
    /// <summary>
    /// A tile in Google/XYZ numbering: Tx grows east, Ty grows south, zoom z has 2^z tiles a side.
    /// Without a zoom the playable zoom 15 is meant.
    /// </summary>
    [Serializable]
    public struct GoogleGeoTileCoordinate : IEquatable<GoogleGeoTileCoordinate>
    {
        [JsonProperty] public int Tx { get; private set; }
        [JsonProperty] public int Ty { get; private set; }
        [JsonProperty] public int Zoom { get; private set; }

        [JsonConstructor]
        public GoogleGeoTileCoordinate(int tx, int ty, int zoom = 15)
        {
            Tx = tx;
            Ty = ty;
            Zoom = zoom;
        }

        public TmsGeoTileCoordinate ConvertToTileMapSystemCoordinate() => MercatorGrid.ConvertToTileMapSystemCoordinate(this);

        public bool Equals(GoogleGeoTileCoordinate other) => Tx == other.Tx && Ty == other.Ty && Zoom == other.Zoom;

        public override bool Equals(object obj) => obj is GoogleGeoTileCoordinate other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Tx, Ty, Zoom);

        public static bool operator ==(GoogleGeoTileCoordinate a, GoogleGeoTileCoordinate b) => a.Equals(b);

        public static bool operator !=(GoogleGeoTileCoordinate a, GoogleGeoTileCoordinate b) => !a.Equals(b);

        public override string ToString() => $"{Zoom}/{Tx}/{Ty}";
    }
}
