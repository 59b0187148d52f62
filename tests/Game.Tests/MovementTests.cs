/*
 * Tests of PathHandler's path editing and of FindNeighboursJob that run without a game. The path
 * tests trace how the length is kept as points are dropped, replaced or inserted; the job test
 * schedules one item per unit and reads back a flat array with two neighbour slots per unit.
 */
using Gameplay.Units.Movements;
using Gameplay.Units.Movements.Jobs;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MovementTests
    {
        [Fact]
        public void PathDropsPassedPointsButKeepsItsDestinationAndLength()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(3f, 0f, 4f), new Vector3(3f, 0f, 10f) });
            // The length is 3 + 4 + 6 = 13 over the three segments.
            Assert.Equal(13f, path.PathLength, 3);

            // The point (3.5,0,1) is nearest the second segment, so the start is dropped and
            // (3,0,0) leads, leaving 4 + 6 = 10.
            path.MovePathCursorCloseTo(new Vector3(3.5f, 0f, 1f));
            Assert.Equal(new Vector3(3f, 0f, 0f), path.Path[0]);
            Assert.Equal(10f, path.PathLength, 3);

            // (3,0,0) and (3,0,4) lie 3 and 1 from (3,0,3), within 5, so they go; the destination
            // 7 away stays alone, with length 0.
            path.RemovePointsCloseTo(new Vector3(3f, 0f, 3f), 5f);
            Assert.Equal(new Vector3(3f, 0f, 10f), path.Path[0]);
            Assert.Equal(0f, path.PathLength, 3);
            path.RemoveFirstPoint();
            Assert.True(path.HavePath);

            path.ClearPath();
            path.ReplaceOrAddLastPoint(Vector3.one);
            Assert.Equal(new[] { Vector3.one }, path.Path);
        }

        [Fact]
        public void LongFirstSegmentIsSplitIntoSteps()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(2.5f, 0f, 0f) });
            // With a step of 1, the 2.5-long segment gets points at 1 and 2; the last 0.5 stays
            // shorter than a step.
            path.AddPoints(1f);

            Assert.Equal(new[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(2.5f, 0f, 0f) }, path.Path);
            Assert.Equal(2.5f, path.PathLength, 3);
        }

        [Fact]
        public void EveryLongSegmentIsSplitIntoSteps()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(1.5f, 0f, 0f), new Vector3(1.5f, 0f, 2f) });
            path.AddPoints(1f);

            Assert.Equal(new[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(1.5f, 0f, 0f), new Vector3(1.5f, 0f, 1f), new Vector3(1.5f, 0f, 2f) }, path.Path);
        }

        [Fact]
        public void ReplacingTheLastPointUpdatesThePathLength()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(3f, 0f, 4f) });
            path.ReplaceOrAddLastPoint(new Vector3(3f, 0f, 10f));

            Assert.Equal(13f, path.PathLength, 3);
        }

        [Fact]
        public void UnitsFindNeighboursWithinTheirOwnRadiusUpToTheLimit()
        {
            var positions = new NativeArray<float3>(4, Allocator.TempJob);
            var radius = new NativeArray<float>(4, Allocator.TempJob);
            float[] xs = { 0f, 1f, 1.5f, 5f };
            float[] rs = { 2f, 0.6f, 2f, 10f };
            for (int i = 0; i < 4; i++)
            {
                positions[i] = new float3(xs[i], 0f, 0f);
                radius[i] = rs[i];
            }
            // There are at most 2 neighbours per unit, at slots 2i and 2i+1, and -1 fills an empty
            // slot. Unit 1 (radius 0.6) reaches only unit 2, which is 0.5 away; unit 3 (radius 10)
            // reaches all the others but keeps just 0 and 1.
            var job = new FindNeighboursJob(positions, radius, 2);
            job.Schedule(4, 1).Complete();

            Assert.Equal(new[] { 1, 2, 2, -1, 0, 1, 0, 1 }, job.Neighbours.ToArray());
            job.Dispose();
            positions.Dispose();
            radius.Dispose();
        }
    }
}
