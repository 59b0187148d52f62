/*
 * Runs SortHousesJob on a native list and checks the order it leaves: higher Priority first, and
 * within one priority the house nearest From first, here 3 at 10, then 5 at 20, then 2 at 30.
 */
using System.Collections.Generic;
using Gameplay.Buildings;
using Pathfinding;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HousingTests
    {
        private static JobHouseData House(long id, int priority, float x)
        {
            return new JobHouseData { ID = id, Priority = priority, Position = (Int3)new Vector3(x, 0f, 0f) };
        }

        [Fact]
        public void CitizensTryNearestPreferredHousesFirst()
        {
            var houses = new NativeList<JobHouseData>(Allocator.TempJob);
            houses.Add(House(1, 1, 1f));
            houses.Add(House(2, 2, 30f));
            houses.Add(House(3, 2, -10f));
            houses.Add(House(4, 0, 2f));
            houses.Add(House(5, 2, 20f));

            var job = new SortHousesJob { Houses = houses, From = (Int3)Vector3.zero };
            // Complete waits for the job before the list is read. The TempJob list is disposed at
            // the end.
            job.Schedule().Complete();

            var order = new List<long>();
            for (int i = 0; i < houses.Length; i++)
            {
                order.Add(houses[i].ID);
            }
            Assert.Equal(new long[] { 3, 5, 2 }, order.GetRange(0, 3));
            // Only membership is checked for the last two houses, so the order of priority 1
            // against priority 0 is left open.
            Assert.Contains(1L, order.GetRange(3, 2));
            // A house 10 units away is expected to have a Distance of 10000, so Distance is in the
            // units of the converted Int3 positions.
            Assert.Equal(10000, houses[0].Distance);
            houses.Dispose();
        }
    }
}
