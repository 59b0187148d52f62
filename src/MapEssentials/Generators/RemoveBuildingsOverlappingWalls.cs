/*
 * Generator step that destroys buildings whose colliders overlap the walls made by the OSM walls
 * generator. It runs on the main thread and before navigation. For each wall it turns the wall's
 * BoxCollider into an oriented box and queries only the Building physics layer with it.
 */
using System.Threading;
using System.Threading.Tasks;
using Gameplay.Buildings;
using Gameplay.Rebuilding.StateMachine;
using MapOperator.Runtime.Generators;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapEssentials.Generators
{
    public class RemoveBuildingsOverlappingWalls : Generator
    {
        [GeneratorInject(false)]
        private readonly WorldObjectsGenerator _worldObjectsGenerator;
        private readonly OsmWallsGenerator _osmWallsGenerator;

        /// <summary>
        /// Unity physics queries and object destruction must run on the main thread.
        /// </summary>
        protected override bool RunOnMainThread => true;
        public override bool BeforeNavigation => true;
        /// <summary>
        /// Shared hit buffer. OverlapBoxNonAlloc writes at most 10 colliders into it for one wall,
        /// and any further overlaps of that wall are not returned.
        /// </summary>
        private readonly Collider[] _overlappingCollider = new Collider[10];

        public RemoveBuildingsOverlappingWalls(OsmWallsGenerator osmWallsGenerator)
        {
            _osmWallsGenerator = osmWallsGenerator;
        }

        protected override Task GenerateAsync(CancellationToken token)
        {
            var layerMask = LayerMask.GetMask("Building");
            foreach (var wall in _osmWallsGenerator.OsmWalls)
            {
                var wallTransform = wall.transform;
                var wallCenter = wall.BoxCollider.bounds.center;
                // Half extents are the collider's local size scaled by the wall's local scale. For
                // example, size (4,2,1) with scale (2,1,1) gives (4,1,0.5).
                var wallHalfExtents = Vector3.Scale(wall.BoxCollider.size * 0.5f, wallTransform.localScale);

                var overlapsCount = Physics.OverlapBoxNonAlloc(wallCenter, wallHalfExtents, _overlappingCollider, wallTransform.rotation, layerMask);

                for (int i = 0; i < overlapsCount; i++)
                {
                    // Each hit comes from the Building layer and is expected to carry a Building
                    // component. That building is destroyed with the Empty structure state.
                    _overlappingCollider[i].GetComponent<Building>().Destroy(StructureStateType.Empty);
                }
            }
            
            

            return Task.CompletedTask;
        }
    }
}
