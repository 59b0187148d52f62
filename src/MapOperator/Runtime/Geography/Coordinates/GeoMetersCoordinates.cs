/*
 * Stores a mercator position as two mutable doubles with value equality and component-wise
 * addition and subtraction, so an offset from an origin is a - b.
 */
using System;

namespace MapOperator.Runtime.Geography.Coordinates
{
    /// <summary>
    /// A position in web-mercator meters (EPSG:3857): X grows east, Y grows north, (0, 0) is at
    /// latitude 0, longitude 0.
    /// </summary>
    [Serializable]
    public struct GeoMetersCoordinates : IEquatable<GeoMetersCoordinates>
    {
        public double X;
        public double Y;

        public GeoMetersCoordinates(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Works per component: (100, 50) + (20, -10) gives (120, 40).
        /// </summary>
        public static GeoMetersCoordinates operator +(GeoMetersCoordinates a, GeoMetersCoordinates b) => new GeoMetersCoordinates(a.X + b.X, a.Y + b.Y);

        public static GeoMetersCoordinates operator -(GeoMetersCoordinates a, GeoMetersCoordinates b) => new GeoMetersCoordinates(a.X - b.X, a.Y - b.Y);

        /// <summary>
        /// Compares the doubles exactly, so positions that differ only by rounding are not equal.
        /// </summary>
        public bool Equals(GeoMetersCoordinates other) => X.Equals(other.X) && Y.Equals(other.Y);

        public override bool Equals(object obj) => obj is GeoMetersCoordinates other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => $"({X}, {Y})";
    }
}
