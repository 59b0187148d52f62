/*
 * Orders buildings by descending Draft.HousePriority, with null entries first. Priorities of 5 for
 * x and 2 for y return -1, so 5 sorts ahead of 2.
 */
using System.Collections.Generic;

namespace Gameplay.Buildings
{
    public struct HousePriorityCompere : IComparer<Building>
    {
        public int Compare(Building x, Building y)
        {
            bool xIsNull = x == null;
            bool yIsNull = y == null;

            if (xIsNull && yIsNull)
            {
                return 0;
            }

            if (xIsNull != yIsNull)
            {
                return xIsNull ? -1 : 1;
            }

            if (y.Draft.HousePriority == x.Draft.HousePriority)
            {
                return 0;
            }

            return y.Draft.HousePriority - x.Draft.HousePriority <= 0 ? -1 : 1;
        }
    }
}
