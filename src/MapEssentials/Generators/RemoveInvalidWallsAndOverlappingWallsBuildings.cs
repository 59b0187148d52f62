/*
 * Runs on the main thread before navigation and relies on OsmWallsGenerator and
 * OsmWallsOnRoadsFinder having filled their lists. It first destroys every wall found on a road,
 * removing it from both OsmWalls and OsmWallsOnRoads. It then tests each remaining wall's box
 * against Building-layer colliders and calls Destroy with StructureStateType.Empty on each
 * overlapping building.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gameplay.Buildings;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapEssentials.Generators
{
    public class RemoveInvalidWallsAndOverlappingWallsBuildings : Generator
    {
        [GeneratorInject(false)] private readonly WorldObjectsGenerator _worldObjectsGenerator;
        [GeneratorInject(false)] private readonly OsmWallsOnRoadsFinder _osmWallsOnRoads;

        private readonly OsmWallsGenerator _osmWallsGenerator;

        /// <summary>
        /// At most 10 overlapping colliders are reported per wall; any beyond that are not handled.
        /// </summary>
        private readonly Collider[] _overlappingCollider = new Collider[10];
        
        public RemoveInvalidWallsAndOverlappingWallsBuildings(OsmWallsGenerator osmWallsGenerator)
        {
            _osmWallsGenerator = osmWallsGenerator;
        }

        protected override bool RunOnMainThread => true;
        
        public override bool BeforeNavigation => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            // Backwards iteration keeps RemoveAt(i) from skipping entries.
            for (var i = _osmWallsOnRoads.OsmWallsOnRoads.Count - 1; i >= 0; i--)
            {
                var osmWall = _osmWallsOnRoads.OsmWallsOnRoads[i];
                _osmWallsGenerator.OsmWalls.Remove(osmWall);
                _osmWallsOnRoads.OsmWallsOnRoads.RemoveAt(i);
                osmWall.DestroyImmediately();
            }
            
            var mask = LayerMask.GetMask("Building");

            foreach (var wall in _osmWallsGenerator.OsmWalls)
            {
                var t = wall.transform;
                var position = wall.BoxCollider.bounds.center;
                // Same scaled half-size calculation as in OsmWallsGenerator, here in 3D and with
                // the wall's full rotation.
                var halfSize = Vector3.Scale(wall.BoxCollider.size * 0.5f, t.localScale);
                var overlappingCount =
                    Physics.OverlapBoxNonAlloc(position, halfSize, _overlappingCollider, t.rotation, mask);

                for (var j = 0; j < overlappingCount; j++)
                {
                    _overlappingCollider[j].GetComponent<Building>().Destroy(StructureStateType.Empty);
                }
            }
            
            return Task.CompletedTask;
        }
    }
}
