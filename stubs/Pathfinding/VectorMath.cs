// Stand-in for A* Pathfinding's VectorMath: line geometry helpers.
using UnityEngine;

namespace Pathfinding
{
    public static class VectorMath
    {
        public static float ClosestPointOnLineFactor(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            Vector3 dir = lineEnd - lineStart;
            float sqrMagnitude = dir.sqrMagnitude;
            if (sqrMagnitude <= 0.000001f)
            {
                return 0f;
            }

            return Vector3.Dot(point - lineStart, dir) / sqrMagnitude;
        }
    }
}
