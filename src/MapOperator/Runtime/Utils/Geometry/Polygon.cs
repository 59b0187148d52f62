/*
 * Holds a ring of 2D points with optional hole polygons and answers area, winding, centroid, edge,
 * containment and random-sampling queries. Area, orientation, centre and bounds use only the outer
 * ring, while Contains and GetRandomPointInside also exclude points inside any hole. The nodes are
 * copied at construction and no member changes them afterwards, which lets the sampling bounds be
 * computed once and kept. The ring is stored open: edges wrap from the last node to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// A ring of 2D points (the ground plane x, z of the world) with optional holes.
    /// </summary>
    public class Polygon
    {
        private readonly List<Vector2> _nodes;
        private Bounds2 _bounds;
        /// <summary>
        /// A separate flag, since a default Bounds2 cannot be told apart from computed bounds at
        /// the origin.
        /// </summary>
        private bool _boundsReady;

        public IReadOnlyList<Vector2> Nodes => _nodes;
        public IReadOnlyList<Vector2> Points => _nodes;
        public List<Polygon> Holes { get; } = new List<Polygon>();
        public bool HaveHoles => Holes.Count > 0;

        public Orientation Orientation
        {
            get
            {
                float area = GeometryUtility.SignedArea(_nodes);
                // Rings with |area| under 1e-9, such as fewer than three nodes or all collinear,
                // are Undefined.
                if (Mathf.Abs(area) < 1e-9f)
                {
                    return Orientation.Undefined;
                }

                return area > 0 ? Orientation.Positive : Orientation.Negative;
            }
        }

        public Polygon(IEnumerable<Vector2> nodes)
        {
            _nodes = new List<Vector2>(nodes);
            // A closing point equal to the first one is dropped.
            if (_nodes.Count > 1 && _nodes[0] == _nodes[_nodes.Count - 1])
            {
                _nodes.RemoveAt(_nodes.Count - 1);
            }
        }

        public Polygon(IEnumerable<Vector2> nodes, IEnumerable<Polygon> holes) : this(nodes)
        {
            if (holes != null)
            {
                Holes.AddRange(holes);
            }
        }

        public float Area => Mathf.Abs(GeometryUtility.SignedArea(_nodes));

        /// <summary>
        /// Area centroid of the outer ring; the vertex average for degenerate rings.
        /// </summary>
        public Vector2 GetCenter()
        {
            if (_nodes.Count == 0)
            {
                return Vector2.zero;
            }

            // area sums twice the signed area; dividing cx, cy by 3 * area gives the centroid for
            // either winding. Unit square (0,0),(1,0),(1,1),(0,1): area 2, cx 3, cy 3, centre
            // (0.5, 0.5).
            double area = 0, cx = 0, cy = 0;
            for (int i = 0, j = _nodes.Count - 1; i < _nodes.Count; j = i++)
            {
                double cross = (double)_nodes[j].x * _nodes[i].y - (double)_nodes[i].x * _nodes[j].y;
                area += cross;
                cx += (_nodes[j].x + _nodes[i].x) * cross;
                cy += (_nodes[j].y + _nodes[i].y) * cross;
            }

            // Zero area falls back to the vertex mean, so collinear, one-node and two-node rings
            // still get a centre.
            if (System.Math.Abs(area) < 1e-9)
            {
                Vector2 sum = Vector2.zero;
                foreach (var node in _nodes)
                {
                    sum += node;
                }

                return sum / _nodes.Count;
            }

            return new Vector2((float)(cx / (3 * area)), (float)(cy / (3 * area)));
        }

        /// <summary>
        /// Largest distance from the centre to a node.
        /// </summary>
        public float GetCircumradius()
        {
            Vector2 center = GetCenter();
            float radius = 0f;
            foreach (var node in _nodes)
            {
                radius = Mathf.Max(radius, Vector2.Distance(center, node));
            }

            return radius;
        }

        public IEnumerable<Segment2> GetEdges()
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                // The modulo wraps the last edge back to node 0; one node gives one zero-length
                // edge and an empty ring gives none.
                yield return new Segment2(_nodes[i], _nodes[(i + 1) % _nodes.Count]);
            }
        }

        public Segment2 GetLongestEdge()
        {
            Segment2 longest = default;
            // Starting at -1 lets even a zero-length edge win; with no edges the default segment
            // at the origin is returned.
            float length = -1f;
            foreach (var edge in GetEdges())
            {
                if (edge.Length > length)
                {
                    length = edge.Length;
                    longest = edge;
                }
            }

            return longest;
        }

        public bool Contains(Vector2 point)
        {
            // A point inside the outer ring but inside any hole is outside; each hole is tested by
            // its own ring only, not its Holes.
            if (!GeometryUtility.PointInPolygon(point, _nodes))
            {
                return false;
            }

            foreach (var hole in Holes)
            {
                if (GeometryUtility.PointInPolygon(point, hole._nodes))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A uniformly drawn point inside the polygon (rejection sampling in the bounding box);
        /// the centre when no point is found.
        /// </summary>
        public Vector2 GetRandomPointInside(Random random)
        {
            if (!_boundsReady)
            {
                _bounds = Bounds2.Of(_nodes);
                _boundsReady = true;
            }

            // Each try is uniform over the bounding box and kept only if inside, so accepted
            // points are uniform over the polygon; at most 100 tries.
            for (int i = 0; i < 100; i++)
            {
                var point = new Vector2(random.NextFloat(_bounds.Min.x, _bounds.Max.x), random.NextFloat(_bounds.Min.y, _bounds.Max.y));
                if (Contains(point))
                {
                    return point;
                }
            }

            // After 100 misses, as with thin shapes or large holes, the centroid is returned,
            // which need not lie inside.
            return GetCenter();
        }

        public Rect GetBoundingRect()
        {
            var bounds = Bounds2.Of(_nodes);
            return Rect.MinMaxRect(bounds.Min.x, bounds.Min.y, bounds.Max.x, bounds.Max.y);
        }

        private struct Bounds2
        {
            public Vector2 Min;
            public Vector2 Max;

            public static Bounds2 Of(IReadOnlyList<Vector2> points)
            {
                if (points.Count == 0)
                {
                    return default;
                }

                // Seeded with the first point rather than infinities; an empty list gives zero
                // bounds at the origin.
                var bounds = new Bounds2 { Min = points[0], Max = points[0] };
                foreach (var p in points)
                {
                    bounds.Min = Vector2.Min(bounds.Min, p);
                    bounds.Max = Vector2.Max(bounds.Max, p);
                }

                return bounds;
            }
        }
    }
}
