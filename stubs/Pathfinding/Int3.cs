// Stand-in for A* Pathfinding's Int3: an integer position at a thousand units per Unity unit.
using System;
using UnityEngine;

namespace Pathfinding
{
    public struct Int3
    {
        public const float FloatPrecision = 1000f;
        public const float PrecisionFactor = 0.001f;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Int3(Vector3 position)
        {
            x = (int)Math.Round(position.x * FloatPrecision);
            y = (int)Math.Round(position.y * FloatPrecision);
            z = (int)Math.Round(position.z * FloatPrecision);
        }

        public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);

        public int costMagnitude => (int)Math.Round(magnitude);

        public static explicit operator Int3(Vector3 position)
        {
            return new Int3(position);
        }

        public static implicit operator Vector3(Int3 position)
        {
            return new Vector3(position.x * PrecisionFactor, position.y * PrecisionFactor, position.z * PrecisionFactor);
        }

        public static Int3 operator -(Int3 a, Int3 b)
        {
            return new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
