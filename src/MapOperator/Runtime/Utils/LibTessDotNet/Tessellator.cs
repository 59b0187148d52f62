/*
 * Collects 2D contours, then Tessellate turns them into one vertex list and a flat triangle index
 * list. Contours are nested by how many others contain their first point; each even-depth contour
 * is filled, with the contours one level deeper inside it bridged in as holes to form a single
 * ring that is then ear-clipped. Contours must be added before Tessellate; each Tessellate
 * rebuilds Vertices and Elements from every stored contour, which are kept between runs.
 */
using System.Collections.Generic;
using MapOperator.Packages.LibTessDotNet;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using GeometryUtility = MapOperator.Runtime.Utils.Geometry.GeometryUtility;

namespace MapOperator.Runtime.Utils.LibTessDotNet
{
    /// <summary>
    /// Triangulates 2D contours with the even-odd rule: a contour inside an odd number of others is
    /// a hole. Holes are joined to their outer contour and the result is ear-clipped. Triangles
    /// come out counter-clockwise.
    /// </summary>
    public class Tessellator
    {
        private readonly List<List<Vector2>> _contours = new List<List<Vector2>>();
        private readonly List<Vector2> _vertices = new List<Vector2>();
        /// <summary>
        /// Three indices per triangle into _vertices; each ring's vertices are appended as a block,
        /// so its indices carry that block's start offset.
        /// </summary>
        private readonly List<int> _elements = new List<int>();

        public bool RemoveEmptyPolygons { get; set; }
        public IReadOnlyList<Vector2> Vertices => _vertices;
        public IReadOnlyList<int> Elements => _elements;
        public int VertexCount => _vertices.Count;
        public int ElementCount => _elements.Count / 3;

        public void AddContour(IEnumerable<Vector2> contour, ContourOrientation orientation = ContourOrientation.Original)
        {
            var points = new List<Vector2>();
            foreach (var point in contour)
            {
                if (points.Count == 0 || points[points.Count - 1] != point)
                {
                    points.Add(point);
                }
            }

            if (points.Count > 1 && points[0] == points[points.Count - 1])
            {
                points.RemoveAt(points.Count - 1);
            }

            float area = GeometryUtility.SignedArea(points);
            // After dropping consecutive duplicates and a repeated closing point, Clockwise or
            // CounterClockwise reverses a contour whose area has the other sign; Original and
            // zero-area contours stay as given.
            if (orientation == ContourOrientation.Clockwise && area > 0 || orientation == ContourOrientation.CounterClockwise && area < 0)
            {
                points.Reverse();
            }

            _contours.Add(points);
        }

        public void AddPolygon(Polygon polygon, bool withHoles)
        {
            AddContour(polygon.Nodes);
            if (withHoles)
            {
                foreach (var hole in polygon.Holes)
                {
                    AddContour(hole.Nodes);
                }
            }
        }

        public void Tessellate()
        {
            _vertices.Clear();
            _elements.Clear();
            // Contours with fewer than three points or near-zero area are skipped for this run but
            // stay stored.
            var contours = _contours.FindAll(c => c.Count >= 3 && Mathf.Abs(GeometryUtility.SignedArea(c)) > 1e-9f);
            var depth = new int[contours.Count];
            for (int i = 0; i < contours.Count; i++)
            {
                for (int j = 0; j < contours.Count; j++)
                {
                    // Depth is the count of other contours containing this contour's first point;
                    // an island inside a hole inside an outer ring gets depths 2, 1 and 0.
                    if (i != j && GeometryUtility.PointInPolygon(contours[i][0], contours[j]))
                    {
                        depth[i]++;
                    }
                }
            }

            for (int i = 0; i < contours.Count; i++)
            {
                // Odd-depth contours produce no triangles of their own; they enter only as holes
                // of the contour around them.
                if (depth[i] % 2 != 0)
                {
                    continue;
                }

                // Outer rings are made counter-clockwise and holes clockwise, the windings the
                // bridge and the ear test depend on.
                var outer = Oriented(contours[i], true);
                var holes = new List<List<Vector2>>();
                for (int j = 0; j < contours.Count; j++)
                {
                    // Only contours exactly one level deeper and inside this one become its holes,
                    // so a depth-2 island is filled on its own pass.
                    if (depth[j] == depth[i] + 1 && GeometryUtility.PointInPolygon(contours[j][0], contours[i]))
                    {
                        holes.Add(Oriented(contours[j], false));
                    }
                }

                EarClip(Bridge(outer, holes));
            }
        }

        private static List<Vector2> Oriented(List<Vector2> contour, bool counterClockwise)
        {
            var copy = new List<Vector2>(contour);
            if (GeometryUtility.SignedArea(copy) > 0 != counterClockwise)
            {
                copy.Reverse();
            }

            return copy;
        }

        /// <summary>
        /// Joins each hole to the outer ring through its rightmost point, giving one simple ring.
        /// </summary>
        private static List<Vector2> Bridge(List<Vector2> outer, List<List<Vector2>> holes)
        {
            var ring = new List<Vector2>(outer);
            // Holes are joined in order of decreasing rightmost x.
            holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
            foreach (var hole in holes)
            {
                int holeIndex = 0;
                for (int i = 1; i < hole.Count; i++)
                {
                    if (hole[i].x > hole[holeIndex].x)
                    {
                        holeIndex = i;
                    }
                }

                Vector2 holePoint = hole[holeIndex];
                int best = -1;
                float bestDistance = float.MaxValue;
                for (int i = 0; i < ring.Count; i++)
                {
                    float distance = (ring[i] - holePoint).sqrMagnitude;
                    // The bridge target is the nearest ring vertex at or right of the hole's
                    // rightmost point (within 1e-6) whose segment to it crosses no ring edge.
                    if (distance < bestDistance && ring[i].x >= holePoint.x - 1e-6f && Visible(ring, holePoint, i))
                    {
                        bestDistance = distance;
                        best = i;
                    }
                }

                // With no visible candidate, the nearest vertex anywhere is used, regardless of
                // visibility.
                if (best < 0)
                {
                    for (int i = 0; i < ring.Count; i++)
                    {
                        float distance = (ring[i] - holePoint).sqrMagnitude;
                        if (distance < bestDistance)
                        {
                            bestDistance = distance;
                            best = i;
                        }
                    }
                }

                // The new ring is ring[0..best], the hole from holeIndex round back to holeIndex,
                // ring[best] again, then the rest, so both bridge ends appear twice; a 4-point
                // ring with best 1 and a 3-point hole gives 2 + 4 + 1 + 2 = 9 points.
                var joined = new List<Vector2>(ring.Count + hole.Count + 2);
                for (int i = 0; i <= best; i++)
                {
                    joined.Add(ring[i]);
                }

                for (int i = 0; i <= hole.Count; i++)
                {
                    joined.Add(hole[(holeIndex + i) % hole.Count]);
                }

                joined.Add(ring[best]);
                for (int i = best + 1; i < ring.Count; i++)
                {
                    joined.Add(ring[i]);
                }

                ring = joined;
            }

            return ring;
        }

        private static bool Visible(List<Vector2> ring, Vector2 from, int index)
        {
            Vector2 to = ring[index];
            for (int i = 0; i < ring.Count; i++)
            {
                int next = (i + 1) % ring.Count;
                // Edges that end at the target vertex are skipped, since the bridge meets them
                // there.
                if (i == index || next == index)
                {
                    continue;
                }

                if (GeometryUtility.SegmentsIntersect(from, to, ring[i], ring[next], out _))
                {
                    return false;
                }
            }

            return true;
        }

        private static float MaxX(List<Vector2> contour)
        {
            float max = float.MinValue;
            foreach (var point in contour)
            {
                max = Mathf.Max(max, point.x);
            }

            return max;
        }

        private void EarClip(List<Vector2> ring)
        {
            int offset = _vertices.Count;
            _vertices.AddRange(ring);
            var indices = new List<int>();
            for (int i = 0; i < ring.Count; i++)
            {
                indices.Add(i);
            }

            // The guard caps the search at the squared ring size in steps, so rings with no
            // findable ear still stop.
            int guard = ring.Count * ring.Count;
            int current = 0;
            while (indices.Count > 3 && guard-- > 0)
            {
                int count = indices.Count;
                int prev = indices[(current + count - 1) % count];
                int curr = indices[current % count];
                int next = indices[(current + 1) % count];
                // Clipping an ear removes the middle vertex and leaves current on its successor
                // (wrapping to 0 past the end); otherwise the search moves on one.
                if (IsEar(ring, indices, prev, curr, next))
                {
                    AddTriangle(offset, prev, curr, next);
                    indices.RemoveAt(current % count);
                    current = current % indices.Count;
                }
                else
                {
                    current = (current + 1) % count;
                }
            }

            if (indices.Count == 3)
            {
                AddTriangle(offset, indices[0], indices[1], indices[2]);
            }
            else if (indices.Count > 3)
            {
                // A ring the ear search could not finish (self-touching) is closed with a fan.
                for (int i = 1; i < indices.Count - 1; i++)
                {
                    AddTriangle(offset, indices[0], indices[i], indices[i + 1]);
                }
            }
        }

        private void AddTriangle(int offset, int a, int b, int c)
        {
            // With RemoveEmptyPolygons, triangles with |cross| under 1e-9 are dropped; their
            // vertices stay in the list.
            if (RemoveEmptyPolygons && Mathf.Abs(Cross(_vertices[offset + a], _vertices[offset + b], _vertices[offset + c])) < 1e-9f)
            {
                return;
            }

            _elements.Add(offset + a);
            _elements.Add(offset + b);
            _elements.Add(offset + c);
        }

        private static bool IsEar(List<Vector2> ring, List<int> indices, int prev, int curr, int next)
        {
            Vector2 a = ring[prev];
            Vector2 b = ring[curr];
            Vector2 c = ring[next];
            // Cross is twice the signed area of abc, positive for a counter-clockwise turn; reflex
            // or straight corners cannot be ears.
            if (Cross(a, b, c) <= 0f)
            {
                return false;
            }

            foreach (int index in indices)
            {
                if (index == prev || index == curr || index == next)
                {
                    continue;
                }

                Vector2 p = ring[index];
                // Points equal to a corner are skipped, because the bridge duplicates vertices and
                // those copies would otherwise block ears at the bridge.
                if (p == a || p == b || p == c)
                {
                    continue;
                }

                // A remaining vertex inside the triangle or on its edge (all three crosses
                // non-negative) blocks the ear.
                if (Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
                {
                    return false;
                }
            }

            return true;
        }

        private static float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }
}
