/*
 * Extension helpers for map generation. One binds a generator type to the builder only when a
 * condition holds. The other lists the eight tiles that surround a tile.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Runners;
using Unity.Mathematics;
using UnityEngine;

namespace MapEssentials.Extensions
{
    public static class MapGeneratorExtensions
    {
        /// <summary>
        /// With a false condition the builder is left unchanged, which lets callers switch
        /// generators on or off inline.
        /// </summary>
        public static void BindGenerator<T>(this MapGeneratorBuilder builder, bool condition) where T : Generator
        {
            if (condition)
            {
                builder.BindGenerator<T>();
            }
        }

        /// <summary>
        /// Yields the eight neighbours lazily in a fixed ring order starting at offset (1,1);
        /// offsets are computed only as the caller enumerates.
        /// </summary>
        public static IEnumerable<GeoTile<T>> GetNeighbours<T>(this GeoTile<T> tile) where T : GeoTile<T>
        {
            //for 8-connectivity
            yield return tile.OffsetTile(1, 1);
            yield return tile.OffsetTile(1, 0);
            yield return tile.OffsetTile(1, -1);
            yield return tile.OffsetTile(0, -1);
            yield return tile.OffsetTile(-1, -1);
            yield return tile.OffsetTile(-1, 0);
            yield return tile.OffsetTile(-1, 1);
            yield return tile.OffsetTile(0, 1);
        }
    }
}
