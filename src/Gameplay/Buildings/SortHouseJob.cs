/*
 * Burst jobs that rank positions by distance. SortHousesJob fills in each house's Distance as the
 * Int3 cost magnitude from From, then sorts the list in place using JobHouseData's ordering.
 * SortHousesJobParallel handles one position per index: it writes a row of squared distances to
 * every point into Results and sorts that row nearest first.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Gameplay.Buildings
{
    [BurstCompile]
    public struct SortHousesJob : IJob
    {
        public Pathfinding.Int3 From;
        public NativeList<JobHouseData> Houses;

        public void Execute()
        {
            // NativeList elements are struct copies, so each one is rebuilt and written back
            // instead of being changed in place.
            for (short i = 0; i < Houses.Length; i++)
            {
                Houses[i] = new JobHouseData
                {
                    ID = Houses[i].ID,
                    Priority = Houses[i].Priority,
                    Position = Houses[i].Position,
                    Distance = (Houses[i].Position - From).costMagnitude,
                };
            }

            Houses.Sort();
        }
    }

    [BurstCompile]
    public struct SortHousesJobParallel : IJobParallelFor
    {
        [ReadOnly] public NativeList<Vector3> Points;
        [ReadOnly] public NativeList<Vector3> Position;

        /// <summary>
        /// Each index writes only its own row, which is why the parallel-for write restriction is
        /// lifted.
        /// </summary>
        [NativeDisableParallelForRestriction]
        public NativeArray<IndexedDistance> Results;

        public void Execute(int index)
        {
            // Results is a flat grid with one row per position, each row Points.Length long. With
            // 4 points, index 2 writes slots 8 to 11, so Results needs at least positions times
            // points entries.
            var resultsOffset = index * Points.Length;

            for (short i = 0; i < Points.Length; i++)
            {
                Results[resultsOffset + i] = new IndexedDistance
                {
                    Index = i,
                    Distance = (Position[index] - Points[i]).sqrMagnitude,
                    Valid = true,
                };
            }

            Results.Slice(index * Points.Length, Points.Length).Sort();
        }

        public struct IndexedDistance : System.IComparable<IndexedDistance>
        {
            public short Index;
            public float Distance;
            public bool Valid;

            public int CompareTo(IndexedDistance other)
            {
                // Invalid entries sort after valid ones, and two invalid entries compare equal.
                if (!Valid)
                {
                    return other.Valid ? 1 : 0;
                }

                if (!other.Valid)
                {
                    return -1;
                }

                return (Distance - other.Distance > 0) ? 1 : -1;
            }
        }
    }
}
