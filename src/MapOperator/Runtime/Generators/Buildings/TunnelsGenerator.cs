/*
 * Turns each road tagged tunnel=building_passage into tunnels. The road is flattened to XZ and
 * tested against every building's walls. A building gets its own Tunnel holding each wall the road
 * crosses, so one passage crossing two buildings is added to both.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;
using GeometryUtility = MapOperator.Runtime.Utils.Geometry.GeometryUtility;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Finds the passages through buildings (ways tagged tunnel=building_passage): each becomes a
    /// tunnel of the building it crosses, with the walls it passes through as gates.
    /// </summary>
    public class TunnelsGenerator : Generator
    {
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;

        protected override Task GenerateAsync(CancellationToken token)
        {
            foreach (var road in _roadsDataGenerator.GetResult())
            {
                if (road.Tags == null || !road.Tags.TryGetValue("tunnel", out var tunnel) || tunnel != "building_passage")
                {
                    continue;
                }

                // Heights are dropped so that road segments can be intersected with the planar
                // footprint edges.
                var line = new Vector2[road.Positions.Count];
                for (int i = 0; i < line.Length; i++)
                {
                    line[i] = new Vector2(road.Positions[i].x, road.Positions[i].z);
                }

                foreach (var building in _buildingsGenerator.Buildings)
                {
                    // A fresh Tunnel is made for each building, so gates from different buildings
                    // never mix.
                    var passage = new Tunnel(line);
                    foreach (var wall in building.Data.UnitySpacePosition.FoundationPolygon.GetEdges())
                    {
                        for (int i = 0; i + 1 < line.Length; i++)
                        {
                            if (GeometryUtility.SegmentsIntersect(line[i], line[i + 1], wall.a, wall.b, out _))
                            {
                                passage.Gates.Add(wall);
                                // The break stops a wall that is crossed by several road segments
                                // from being added as a gate more than once.
                                break;
                            }
                        }
                    }

                    if (passage.Gates.Count > 0 && line.Length >= 2)
                    {
                        building.Data.ConstructedTunnels.Add(passage);
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
