// Stand-in for Unity.Mathematics.int3: a 3D integer vector value type.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Hashes come from HashCode.Combine, so they differ from Unity's math.hash values.
    /// </summary>
    [Serializable]
    public struct int3 : IEquatable<int3>
    {
        public int x;
        public int y;
        public int z;

        public int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool Equals(int3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object o) => o is int3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "int3(" + x + ", " + y + ", " + z + ")";
    }
}
