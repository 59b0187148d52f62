/*
 * Burst-compiled parallel job that collects, for each position, up to a fixed number of other
 * positions lying strictly within that position's own radius. Results go into one flat Neighbours
 * array with a block of maxNeighbours slots per index, and unused slots are padded with -1.
 * Neighbours is allocated with TempJob, so the caller must Dispose the job after it completes.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Utilities.Extensions;

namespace Gameplay.Units.Movements.Jobs
{
    [BurstCompile]
    public struct FindNeighboursJob : IJobParallelFor, IDisposable
    {
        private readonly int _maxNeighbours;
        [ReadOnly] private NativeArray<float> _radius;
        [ReadOnly] private NativeArray<float3> _positions;
        /// <summary>
        /// NativeDisableParallelForRestriction lets each index write to its whole slot block rather
        /// than only to its own element.
        /// </summary>
        [WriteOnly, NativeDisableParallelForRestriction] public NativeArray<int> Neighbours;

        public FindNeighboursJob(NativeArray<float3> positions, NativeArray<float> radius, int maxNeighbours = 10)
        {
            Neighbours = new NativeArray<int>(positions.Length * maxNeighbours, Allocator.TempJob);
            _radius = radius;
            _positions = positions;
            _maxNeighbours = maxNeighbours;
        }

        public void Execute(int index)
        {
            var pos1 = _positions[index];

            float radiusSqr = _radius[index] * _radius[index];

            // With maxNeighbours 10, index 3 writes slots 30 to 39.
            int arrayPos = index * _maxNeighbours;

            int neighboursFounded = 0;

            for (int i = 0; i < _positions.Length; i++)
            {
                if (i != index)
                {
                    var pos2 = _positions[i];

                    // Compares squared distances; a point at exactly the radius is excluded. The
                    // radius belongs to the searching index, so neighbourhoods need not be mutual.
                    if ((pos1 - pos2).SqrMagnitude() < radiusSqr)
                    {
                        Neighbours[arrayPos + neighboursFounded] = i;
                        neighboursFounded++;
                    }

                    if (neighboursFounded == _maxNeighbours)
                        break;
                }
            }

            // Pads the rest of the block with -1, so readers can stop at the first -1.
            for (int i = neighboursFounded; i < _maxNeighbours; i++)
            {
                Neighbours[arrayPos + i] = -1;
            }
        }

        public void Dispose()
        {
            Neighbours.Dispose();
        }
    }
}
