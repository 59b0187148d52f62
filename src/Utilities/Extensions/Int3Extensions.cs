/*
 * Adds a squared-length extension for Int3, summing each component squared.
 */
using Pathfinding;

namespace Utilities.Extensions
{
    public static class Int3Extensions
    {
        public static int SqrMagnitude(this Int3 int3)
        {
            // For example, (1, 2, 3) gives 1 + 4 + 9 = 14.
            return int3.x * int3.x + int3.y * int3.y + int3.z * int3.z;
        }
    }
}
