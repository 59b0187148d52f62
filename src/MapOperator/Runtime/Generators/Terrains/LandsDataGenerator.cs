/*
 * Turns each map area into a Land. The first geometry's outer ring and holes are projected to
 * world XZ through the position mapper and wrapped in one polygon. A game object named after the
 * land's id is then created under the holder's Land parent. Each land goes both into the result
 * list and into the MapObjectsHolder. The grass, land-mesh and water-mesh generators read that
 * list, so this generator must finish before them. It runs on the main thread because it creates
 * and moves Unity game objects.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// Converts the OSM areas (buildings excepted) to lands in world space, holes included, each
    /// with a game object at its centre, and adds them to the map objects.
    /// </summary>
    public class LandsDataGenerator : Generator, IHasResult<List<Land>>
    {
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private MapObjectsHolder _holder;

        /// <summary>
        /// The list is filled in area order and never cleared, and GetResult hands out this same
        /// instance rather than a copy.
        /// </summary>
        private readonly List<Land> _lands = new List<Land>();

        public List<Land> GetResult() => _lands;

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var areas = _mapData.Areas;
            for (int i = 0; i < areas.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var area = areas[i];
                // Areas without geometry are skipped, and only Geometry[0] is used; any further
                // geometries are ignored.
                if (area.Geometry.Length == 0)
                {
                    continue;
                }

                var outline = ToWorld(area.Geometry[0].Polygon.Points);
                // An outline of fewer than three points is skipped, and the area gets no land.
                if (outline.Count < 3)
                {
                    continue;
                }

                var holes = new List<Polygon>();
                foreach (var hole in area.Geometry[0].Holes)
                {
                    var ring = ToWorld(hole.Points);
                    // Degenerate holes are dropped on their own while the land itself is kept.
                    if (ring.Count >= 3)
                    {
                        holes.Add(new Polygon(ring));
                    }
                }

                var land = new Land(new MapObjectData(area, new UnitySpacePosition(new Polygon(outline, holes))));
                land.GameObject = new GameObject($"Land_{land.ID}");
                // The object is parented with local values kept, then its world position is set on
                // the next line, so the parent's transform does not shift it.
                land.GameObject.transform.SetParent(_holder.GetParent<Land>(), false);
                land.GameObject.transform.position = land.Data.UnitySpacePosition.GameObjectPosition;
                _lands.Add(land);
                _holder.Add(land);
                // Progress is set only for lands that are created, and it ends at (n - 1) / n.
                Progress = (float)i / areas.Count;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Maps each geo point to Unity space and keeps x and z as a 2D point, discarding y.
        /// </summary>
        private List<Vector2> ToWorld(Geography.Coordinates.GeoMetersCoordinates[] points)
        {
            var result = new List<Vector2>(points.Length);
            foreach (var point in points)
            {
                var position = _positionMapper.ToUnitySpace(point);
                result.Add(new Vector2(position.x, position.z));
            }

            return result;
        }
    }
}
