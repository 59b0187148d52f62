/*
 * Places OSM objects tagged entrance or door and attaches each one to the building with the
 * closest wall, but only if that wall is within MaxDistance. After the base placement finishes,
 * any building still without an entrance gets one at the centre of its longest footprint edge.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Entrances
{
    /// <summary>
    /// Places entrance nodes and gives each to the building whose outline is nearest (within
    /// MaxDistance world units). Buildings left without one get an entrance in the middle of their
    /// longest wall.
    /// </summary>
    public class EntrancesGenerator : OsmObjectsPlacementGenerator
    {
        public const float MaxDistance = 2f;

        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        protected override string Category => "Entrances";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "entrance") || Has(osmObject, "door");

        protected override MapObject Create(OsmObject osmObject, Vector3 position) => new SimpleMapObject(osmObject.OsmId, position);

        protected override void OnPlaced(OsmObject osmObject, MapObject mapObject)
        {
            var placed = (SimpleMapObject)mapObject;
            var point = new Vector2(placed.Position.x, placed.Position.z);
            Building nearest = null;
            // Starting best at MaxDistance means only walls at most 2 away can match. Because the
            // test uses <=, an equal distance found later replaces the earlier building.
            float best = MaxDistance;
            foreach (var building in _buildingsGenerator.Buildings)
            {
                foreach (var edge in building.Data.UnitySpacePosition.FoundationPolygon.GetEdges())
                {
                    float distance = Distance.PointSegment(point, edge);
                    if (distance <= best)
                    {
                        best = distance;
                        nearest = building;
                    }
                }
            }

            // An entrance farther than MaxDistance from every wall is attached to no building.
            nearest?.Entrances.Add(placed);
        }

        protected override async System.Threading.Tasks.Task GenerateAsync(System.Threading.CancellationToken token)
        {
            // The fallback runs only after the base work, so buildings that already received a
            // placed entrance are skipped.
            await base.GenerateAsync(token);
            foreach (var building in _buildingsGenerator.Buildings)
            {
                if (building.Entrances.Count > 0)
                {
                    continue;
                }

                var door = building.Data.UnitySpacePosition.FoundationPolygon.GetLongestEdge().Center;
                // The fallback entrance sits at height 0 and uses the building ID as its id.
                building.Entrances.Add(new SimpleMapObject(building.ID, new Vector3(door.x, 0f, door.y)));
            }
        }
    }
}
