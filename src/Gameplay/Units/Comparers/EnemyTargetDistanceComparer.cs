/*
 * Compares enemy targets by distance from a fixed position, so sorting with it puts the nearest
 * first and null targets last.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units.Enemy.TargetAppetite;
using Pathfinding;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Comparers
{
    public readonly struct EnemyTargetDistanceComparer : IComparer<IEnemyTarget>
    {
        private readonly Vector3 _position;

        public EnemyTargetDistanceComparer(Vector3 position)
        {
            _position = position;
        }

        public int Compare(IEnemyTarget x, IEnemyTarget y)
        {
            var xNull = x.IsNull();
            var yNull = y.IsNull();

            if (xNull && yNull) return 0;
            // With exactly one null, the null side sorts after the other: Compare(null, t) returns
            // 1.
            if (xNull || yNull) return xNull ? 1 : -1;
            
            var position = new Int3(_position);
            var pos1 = new Int3(x.Position);
            var pos2 = new Int3(y.Position);

            var distance1 = (position - pos1).costMagnitude;
            var distance2 = (position - pos2).costMagnitude;

            if (Math.Abs(distance1 - distance2) == 0) return 0;
            // Equal distances have already returned 0, so the <= acts as a strict less-than.
            return distance1 <= distance2 ? -1 : 1;
        }
    }
}
