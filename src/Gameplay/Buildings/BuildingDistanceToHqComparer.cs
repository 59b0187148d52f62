/*
 * Orders buildings by tile-cost distance from a headquarters position. The default puts the
 * farthest first, and byFarthest set to false puts the nearest first. Each building is measured
 * from its raw AABB position, snapped to an Int3 with Y set to zero, so height never affects the
 * order.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding;
using UnityEngine;

namespace Gameplay.Buildings
{
    public readonly struct BuildingDistanceToHqComparer : IComparer<Building>
    {
        private readonly Vector3 _hqPosition;
        private readonly bool _byFarthest;

        public BuildingDistanceToHqComparer(Vector3 hqPos, bool byFarthest = true)
        {
            _hqPosition = hqPos;
            _byFarthest = byFarthest;
        }

        public int Compare(Building a, Building b)
        {
            // A null building, or one whose GameObject is gone, compares equal to anything, so
            // such entries get no defined place in a sort.
            if (a == null || a.RawBuilding.GameObject == null)
            {
                return 0;
            }

            if (b == null || b.RawBuilding.GameObject == null)
            {
                return 0;
            }

            var hqPosition = new Int3(_hqPosition);
            // The AABB position is a 2D value whose y component holds world Z, so it is remapped
            // to (x, 0, y) before snapping.
            var xz = a.RawBuilding.AABB.position;
            var aPos = new Int3(new Vector3(xz.x, 0, xz.y));
            xz = b.RawBuilding.AABB.position;
            var bPos = new Int3(new Vector3(xz.x, 0, xz.y));

            // The costMagnitude of the Int3 difference is the distance measure, and equal costs
            // fall through to 0.
            var hqATileSqrDistance = (hqPosition - aPos).costMagnitude;
            var hqBTileSqrDistance = (hqPosition - bPos).costMagnitude;
            if (hqATileSqrDistance > hqBTileSqrDistance)
            {
                // A negative result sorts a before b. With _byFarthest, costs of 50 for a and 20
                // for b return -1, so the farther building comes first.
                return _byFarthest ? -1 : 1;
            }

            if (hqATileSqrDistance < hqBTileSqrDistance)
            {
                return _byFarthest ? 1 : -1;
            }

            return 0;
        }
    }
}
