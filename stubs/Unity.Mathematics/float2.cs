// Stand-in for Unity.Mathematics.float2: a 2D float vector value type.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Hashes come from HashCode.Combine, so they differ from Unity's math.hash values.
    /// </summary>
    [Serializable]
    public struct float2 : IEquatable<float2>
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly float2 zero = default;

        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);

        public bool Equals(float2 other) => x == other.x && y == other.y;
        public override bool Equals(object o) => o is float2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => "float2(" + x + "f, " + y + "f)";
    }
}
