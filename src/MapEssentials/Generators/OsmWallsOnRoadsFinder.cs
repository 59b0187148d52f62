/*
 * Finds OSM walls that cross road land by sampling each wall's segment against the land type grid.
 * Walls are added to OsmWallsOnRoads at the first road sample, and the source OsmWalls list is
 * left unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Generators.Terrains;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace MapEssentials.Generators
{
    public class OsmWallsOnRoadsFinder : Generator
    {
        [GeneratorInject(false)] private  OsmWallsGenerator _osmWallsGenerator;
        [GeneratorInject(false)] private LandTypeGridGenerator _landTypeGridGenerator;
        
        public readonly List<Wall> OsmWallsOnRoads = new List<Wall>();

        protected override Task GenerateAsync(CancellationToken token)
        {
            var osmWalls = _osmWallsGenerator.OsmWalls;
            // Walks backwards, so OsmWallsOnRoads ends up in reverse order of OsmWalls.
            for (var i = osmWalls.Count - 1; i >= 0; i--)
            {
                var wall = osmWalls[i];
                if(IsOnRoad(wall)) 
                    OsmWallsOnRoads.Add(wall);
            }
            return Task.CompletedTask;
        }

        private bool IsOnRoad(Wall osmWall)
        {
            // Samples at 0, 0.1, 0.2 and so on while below 1, so the far end at 1 is not tested.
            for (float j = 0; j < 1; j += 0.1f)
            {
                var mid = osmWall.Segment.GetPoint(j);
                if (_landTypeGridGenerator.GetLandType(mid) == LandType.Road)
                    return true;
            }

            return false;
        }
    }
}
