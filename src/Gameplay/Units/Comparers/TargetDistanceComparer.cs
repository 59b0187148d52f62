using System;
using System.Collections.Generic;
using Gameplay.Units.Interfaces;
using Pathfinding;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Comparers
{
    /// <summary>
    /// Orders targetables by grid cost distance from a fixed position, nearest first, with null
    /// targets placed after every non-null one. Positions are converted to Int3 and compared by
    /// costMagnitude, not by float distance.
    /// </summary>
    public readonly struct TargetDistanceComparer : IComparer<ITargetable>
    {
        private readonly Vector3 _position;

        public TargetDistanceComparer(Vector3 position)
        {
            _position = position;
        }
        
        public int Compare(ITargetable x, ITargetable y)
        {
            bool xNull = x.IsNull();
            bool yNull = y.IsNull();
            
            if (xNull && yNull)
                return 0;
            
            // Exactly one side is null here: a non-null x sorts before a null y, and the reverse
            // gives 1.
            if (xNull  || yNull)
            {
                if (!xNull)
                    return -1;
                else
                    return 1;
            }
            
            Int3 int3 = new Int3(_position);
            Int3 int3x = new Int3(x.Position);
            Int3 int3y = new Int3(y.Position);
        
            int costX = (int3 - int3x).costMagnitude;
            int costY = (int3 - int3y).costMagnitude;
            
            // Equal costs compare as 0; otherwise the smaller cost sorts first.
            if(Math.Abs(costX - costY) == 0)
                return 0;
                
            if (costX <= costY)
                return -1;
            else 
                return 1;
        }
    }
}
