using System;

namespace MapOperator.Runtime.Geography.Coordinates
{
    /// <summary>
    /// A tile in TMS numbering: Tx grows east, Ty grows north from the south edge of the world.
    /// </summary>
    [Serializable]
    public struct TmsGeoTileCoordinate : IEquatable<TmsGeoTileCoordinate>
    {
        public int Tx;
        public int Ty;
        public int Zoom;

        public TmsGeoTileCoordinate(int tx, int ty, int zoom)
        {
            Tx = tx;
            Ty = ty;
            Zoom = zoom;
        }

        public GoogleGeoTileCoordinate ConvertToGoogleTileCoordinate() => MercatorGrid.ConvertToGoogleTileCoordinate(this);

        public bool Equals(TmsGeoTileCoordinate other) => Tx == other.Tx && Ty == other.Ty && Zoom == other.Zoom;

        public override bool Equals(object obj) => obj is TmsGeoTileCoordinate other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Tx, Ty, Zoom);

        public override string ToString() => $"tms {Zoom}/{Tx}/{Ty}";
    }
}
