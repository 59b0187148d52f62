/*
 * Builds every shape from Gizmos.DrawLine through DrawQuad, so the shapes use the current Gizmos
 * colour and matrix, like other gizmos.
 */
using UnityEngine;
using Utilities.ValueTypes;

namespace Utilities.Extensions
{
    /// <summary>
    /// Gizmo shapes Unity lacks, drawn as lines: oriented boxes, rects and quads on the XZ plane.
    /// </summary>
    public static class GizmosE
    {
        public static void DrawBox(BoundingBox box)
        {
            // The front and back faces give eight edges, and the four lines below join matching
            // corners, for twelve edges in all.
            DrawQuad(box.FrontTopLeft, box.FrontTopRight, box.FrontBottomRight, box.FrontBottomLeft);
            DrawQuad(box.BackTopLeft, box.BackTopRight, box.BackBottomRight, box.BackBottomLeft);
            Gizmos.DrawLine(box.FrontTopLeft, box.BackTopLeft);
            Gizmos.DrawLine(box.FrontTopRight, box.BackTopRight);
            Gizmos.DrawLine(box.FrontBottomLeft, box.BackBottomLeft);
            Gizmos.DrawLine(box.FrontBottomRight, box.BackBottomRight);
        }

        public static void DrawBox(Vector3 center, Vector3 halfExtents, Quaternion rotation)
        {
            DrawBox(new BoundingBox(center, halfExtents, rotation));
        }

        /// <summary>
        /// A rect lying on the XZ plane, its y read as z.
        /// </summary>
        public static void DrawRect(Rect rect)
        {
            // The rect is drawn at world height 0 whatever the caller's height.
            DrawQuad(new Vector3(rect.xMin, 0f, rect.yMin), new Vector3(rect.xMax, 0f, rect.yMin),
                new Vector3(rect.xMax, 0f, rect.yMax), new Vector3(rect.xMin, 0f, rect.yMax));
        }

        public static void DrawWireQuadXZ(Vector3 center, Quaternion rotation, Vector2 size)
        {
            // The half-size is rotated into world axes. For example, size (4, 2) with no rotation
            // gives right (2,0,0) and forward (0,0,1), so the corners run from (-2,0,1) clockwise
            // around the center.
            Vector3 right = rotation * new Vector3(size.x * 0.5f, 0f, 0f);
            Vector3 forward = rotation * new Vector3(0f, 0f, size.y * 0.5f);
            DrawQuad(center - right + forward, center + right + forward, center + right - forward, center - right - forward);
        }

        /// <summary>
        /// Corners must be given in order around the outline, or the lines cross as diagonals.
        /// </summary>
        private static void DrawQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(d, a);
        }
    }
}
