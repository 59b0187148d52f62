/*
 * Converts float 2D points to Clipper's integer paths and back by scaling with a fixed factor, and
 * turns a clipping result tree into Polygon objects. ToPolygons walks the tree recursively: each
 * outer ring takes its direct children as holes, and rings nested inside those holes start new
 * polygons.
 */
using System.Collections.Generic;
using Clipper2Lib;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Clipper
{
    /// <summary>
    /// Conversions between world 2D points and Clipper's integer paths, at Scale units per world
    /// unit.
    /// </summary>
    public static class ClipperExtensions
    {
        /// <summary>
        /// One world unit becomes a million integer units, so 1.5 maps to 1500000.
        /// </summary>
        public const double Scale = 1000000.0;

        public static Path64 ToPath64(this IEnumerable<Vector2> points)
        {
            var path = new Path64();
            foreach (var point in points)
            {
                path.Add(new Point64(point.x * Scale, point.y * Scale));
            }

            return path;
        }

        public static List<Vector2> ToVector2Path(this Path64 path)
        {
            var result = new List<Vector2>(path.Count);
            foreach (var point in path)
            {
                // The long is divided by a double, so 1500000 gives 1.5 before the cast to float.
                result.Add(new Vector2((float)(point.X / Scale), (float)(point.Y / Scale)));
            }

            return result;
        }

        /// <summary>
        /// Each outer ring of the tree with its holes; islands inside holes become polygons of their own.
        /// </summary>
        public static List<Polygon> ToPolygons(this PolyTree64 tree)
        {
            var result = new List<Polygon>();
            for (int i = 0; i < tree.Count; i++)
            {
                AddOuter(tree[i], result);
            }

            return result;
        }

        private static void AddOuter(PolyPath64 outer, List<Polygon> result)
        {
            var holes = new List<Polygon>();
            for (int i = 0; i < outer.Count; i++)
            {
                var hole = outer[i];
                holes.Add(new Polygon(hole.Polygon.ToVector2Path()));
                // Children of a hole are islands inside it, each handled as a new outer ring.
                for (int j = 0; j < hole.Count; j++)
                {
                    AddOuter(hole[j], result);
                }
            }

            // The outer is added after its islands, so nested polygons come before their enclosing
            // one in the list.
            result.Add(new Polygon(outer.Polygon.ToVector2Path(), holes));
        }
    }
}
