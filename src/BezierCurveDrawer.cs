/*
 * Samples a quadratic Bezier curve into one static array, resizing it when a different point count
 * is requested.
 */
using UnityEngine;

public static class BezierCurveDrawer
{
    private const int pointsCount = 16;
    /// <summary>
    /// Every call reuses and returns this same array, so the next call overwrites an earlier
    /// result.
    /// </summary>
    private static Vector3[] curve = new Vector3[pointsCount];

    public static Vector3[] GetQuadraticBezierCurve(Vector3 p1, Vector3 p2, Vector3 p3, int points = pointsCount)
    {
        if (curve.Length != points)
            System.Array.Resize(ref curve, points);

        // i runs from 1 to points, so t never reaches 0 and p1 is left out. With points=4, t is
        // 0.25, 0.5, 0.75 and 1.
        for (var i = 1; i <= points + 1 - 1; i++)
        {
            var t = (float) i / points;
            curve[i - 1] = GetQuadraticBezierPoint(p1, p2, p3, t);
        }

        return curve;
    }

    private static Vector3 GetQuadraticBezierPoint(Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        var r = 1 - t;
        return r * r * p1 + 2 * r * t * p2 + t * t * p3;
    }
}
