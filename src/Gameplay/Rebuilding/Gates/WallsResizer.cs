/*
 * Trims wall segments that overlap a gate's collider. A box query on the Wall layer fills a pooled
 * buffer of 10 colliders, and each wall found is checked by its two endpoints. A wall with both
 * ends inside is destroyed, and a wall with one end inside has that end moved out to the collider.
 * The buffer is taken from ArrayPool in the constructor and given back in Dispose, so the resizer
 * must not be used after Dispose.
 */
using System;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Collider = UnityEngine.Collider;
using Object = UnityEngine.Object;
using Wall = Gameplay.Rebuilding.Walls.Wall;

namespace Gameplay.Rebuilding.Gates
{
    public class WallsResizer : IDisposable
    {
        private const int OVERLAPPING_BUFFER_SIZE = 10;
        private const string WALL_LAYER_NAME = "Wall";

        private readonly Collider[] _overlappingWallSegments;

        public WallsResizer()
        {
            _overlappingWallSegments = ArrayPool<Collider>.GetPool(OVERLAPPING_BUFFER_SIZE).Spawn();
        }

        public void Dispose()
        {
            ArrayPool<Collider>.GetPool(OVERLAPPING_BUFFER_SIZE).Despawn(_overlappingWallSegments);
        }

        public void ResizeWallsToMatchGate(Gate gate)
        {
            var colliderBounds = gate.Collider.bounds;

            // Uses the gate collider's world bounds with the gate's rotation. OverlapBoxNonAlloc
            // stops at the buffer length, so at most 10 colliders are handled per call.
            var overlapSize = Physics.OverlapBoxNonAlloc(colliderBounds.center, colliderBounds.extents,
                _overlappingWallSegments, gate.transform.rotation, LayerMask.GetMask(WALL_LAYER_NAME));

            for (var i = 0; i < overlapSize; i++)
            {
                var collider = _overlappingWallSegments[i];
                // Colliders on the Wall layer without a Wall component are skipped.
                var wall = collider.GetComponent<Wall>();
                if (wall != null)
                {
                    ResizeWallToBeOutsideCollider(gate.Collider, wall);
                }
            }
        }

        /// <summary>
        /// The end that is inside moves to the collider point closest to the outside end, projected
        /// back onto the segment. For example, with a = (0,0,0) inside a box reaching x = 2 and b =
        /// (10,0,0), the wall becomes (2,0,0) to (10,0,0).
        /// </summary>
        private void ResizeWallToBeOutsideCollider(Collider collider, Wall wall)
        {
            var isInStart = collider.IsInside(wall.Segment.a);
            var isInEnd = collider.IsInside(wall.Segment.b);

            if (!isInStart && !isInEnd)
            {
                return;
            }
            if (isInStart && isInEnd)
            {
                wall.DestroyImmediately();
                return;
            }

            if (isInStart)
            {
                var closestPoint = Closest.PointSegment(collider.ClosestPoint(wall.Segment.b), wall.Segment);
                
                wall.Resize(new Segment3(closestPoint, wall.Segment.b));
            }
            else
            {
                var closestPoint = Closest.PointSegment(collider.ClosestPoint(wall.Segment.a), wall.Segment);
                wall.Resize(new Segment3(wall.Segment.a, closestPoint));
            }
        }
    }
}
