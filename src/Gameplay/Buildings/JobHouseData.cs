/*
 * Snapshot of a house for the sorting job. CompareTo puts houses with priority above 1 ahead of
 * those at 1 or less; otherwise the nearer house comes first. Priorities 3 and 2 are therefore
 * ordered by Distance alone.
 */
using System;
using Pathfinding;

namespace Gameplay.Buildings
{
    public struct JobHouseData : IComparable<JobHouseData>
    {
        public long ID;
        public Int3 Position;
        public int Priority;
        public int Distance;

        public int CompareTo(JobHouseData other)
        {
            if (other.Priority == Priority)
            {
                return other.Distance > Distance ? -1 : 1;
            }

            if (other.Priority <= 1 && Priority > 1)
            {
                return -1;
            }

            if (Priority <= 1 && other.Priority > 1)
            {
                return 1;
            }

            return other.Distance > Distance ? -1 : 1;
        }
    }
}
