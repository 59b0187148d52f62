using System;
using MapOperator.Runtime.Geography.Coordinates;

namespace MapOperator.Runtime.Geography.Tiles
{
    /// <summary>
    /// A map tile addressed in Google/XYZ numbering; T is the concrete tile type.
    /// </summary>
    public abstract class GeoTile<T> : IEquatable<GeoTile<T>> where T : GeoTile<T>
    {
        public GoogleGeoTileCoordinate Coords { get; }
        public int Tx => Coords.Tx;
        public int Ty => Coords.Ty;
        public int Zoom => Coords.Zoom;

        protected GeoTile(GoogleGeoTileCoordinate coords)
        {
            Coords = coords;
        }

        /// <summary>
        /// The tile shifted by dx columns east and dy rows in Ty.
        /// </summary>
        public abstract T OffsetTile(int dx, int dy);

        public GoogleGeoTileCoordinate GetGoogleCoordinate() => Coords;

        public TmsGeoTileCoordinate GetTsmCoordinate() => MercatorGrid.ConvertToTileMapSystemCoordinate(Coords);

        /// <summary>
        /// South-west corner of the tile in mercator meters.
        /// </summary>
        public GeoMetersCoordinates GetMinMeters() => MercatorGrid.TmsToMeters(GetTsmCoordinate());

        public bool Equals(GeoTile<T> other) => other is not null && Coords.Equals(other.Coords);

        public override bool Equals(object obj) => obj is GeoTile<T> other && Equals(other);

        public override int GetHashCode() => Coords.GetHashCode();

        public override string ToString() => Coords.ToString();
    }
}
