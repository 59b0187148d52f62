/*
 * Base for generators that drop one map object per selected OSM feature. GenerateAsync first
 * gathers candidates from points, ways or both, as the subclass chooses through UsesPoints and
 * UsesWays, keeping those its Selects accepts. Then, on the main thread, it creates a GameObject
 * for each under the category's parent, attaches the object from Create, and records it in its own
 * list and in the holder. Last it calls OnPlaced for that object.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Places one object for each OSM point (or the first point of each way) that the generator
    /// selects, under "MapObjects/{Category}", and adds them to the map objects.
    /// </summary>
    public abstract class OsmObjectsPlacementGenerator : Generator
    {
        [GeneratorInject(false)] protected MapData MapData;
        [GeneratorInject(false)] protected IPositionMapper PositionMapper;
        [GeneratorInject(false)] protected MapObjectsHolder Holder;

        private readonly List<MapObject> _objects = new List<MapObject>();

        /// <summary>
        /// Read-only view of the objects placed by this generator.
        /// </summary>
        public IReadOnlyList<MapObject> Objects => _objects;

        /// <summary>
        /// GameObjects are created in GenerateAsync, and the Unity API is used from the main
        /// thread.
        /// </summary>
        protected override bool RunOnMainThread => true;

        protected abstract string Category { get; }

        protected virtual bool UsesPoints => true;

        protected virtual bool UsesWays => false;

        protected abstract bool Selects(OsmObject osmObject);

        protected override Task GenerateAsync(CancellationToken token)
        {
            // Candidates are collected before any object is placed, so the total is known for the
            // progress value.
            var candidates = new List<(OsmObject, Vector3)>();
            if (UsesPoints)
            {
                foreach (var point in MapData.Points)
                {
                    // Untagged points are skipped before Selects runs, so Selects only sees
                    // objects with tags.
                    if (point.Tags != null && Selects(point))
                    {
                        candidates.Add((point, PositionMapper.ToUnitySpace(point.Point)));
                    }
                }
            }

            if (UsesWays)
            {
                foreach (var osmObject in MapData.AllObjects())
                {
                    // Only OsmWay objects are taken here, so points are not added a second time. A
                    // way needs tags and a non-empty first polygon, whose first point becomes its
                    // position.
                    if (osmObject is OsmWay way && way.Tags != null && way.Geometry.Length > 0 && way.Geometry[0].Polygon.Points.Length > 0 && Selects(way))
                    {
                        candidates.Add((way, PositionMapper.ToUnitySpace(way.Geometry[0].Polygon.Points[0])));
                    }
                }
            }

            // All objects of this generator share one parent, found by Category.
            var parent = Holder.GetParent(Category);
            for (int i = 0; i < candidates.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var (osmObject, position) = candidates[i];
                var placed = Create(osmObject, position);
                var gameObject = new GameObject($"{Category}_{osmObject.OsmId}");
                gameObject.transform.SetParent(parent, false);
                gameObject.transform.position = position;
                // The GameObject is attached before Holder.Add, so the holder receives a complete
                // object.
                placed.GameObject = gameObject;
                _objects.Add(placed);
                Holder.Add(placed);
                OnPlaced(osmObject, placed);
                // Progress is i / count, so with 4 candidates it reports 0, 0.25, 0.5 and 0.75.
                Progress = (float)i / candidates.Count;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The map object for a selected OSM object: an OSM points object for points.
        /// </summary>
        protected virtual MapObject Create(OsmObject osmObject, Vector3 position)
        {
            // Points become OsmPointsObject; every other object becomes a SimpleMapObject carrying
            // its OSM id.
            return osmObject is OsmPoint point ? new OsmPointsObject(point, position) : new SimpleMapObject(osmObject.OsmId, position);
        }

        protected virtual void OnPlaced(OsmObject osmObject, MapObject placed)
        {
        }

        /// <summary>
        /// False without tags or without the key. With no values, the key alone is enough.
        /// Otherwise the value must equal one of them exactly: Has(o, "barrier", "gate", "bollard")
        /// is true for barrier=gate and false for barrier=fence.
        /// </summary>
        protected static bool Has(OsmObject osmObject, string key, params string[] values)
        {
            if (osmObject.Tags == null || !osmObject.Tags.TryGetValue(key, out var value))
            {
                return false;
            }

            if (values.Length == 0)
            {
                return true;
            }

            foreach (var expected in values)
            {
                if (value == expected)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
