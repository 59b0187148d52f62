/*
 * Engine tests of two finders that return the objects inside a ground rectangle:
 * EnumerableObjectsFinder over a list of WorkPositionProviders, with and without a filter, and
 * RTreeObjectsFinder over culling groups that are added and then removed. Each test destroys its
 * GameObjects in finally.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.ObjectFinder;
using Gameplay.Rebuilding;
using MapEssentials.TileCulling;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ObjectFinderTests
    {
        [Fact]
        public void GroupsInViewRangeAreFoundOnTheGroundPlane()
        {
            var objects = new List<WorkPositionProvider>();
            foreach (var position in new[] { new Vector3(4f, 50f, 4f), new Vector3(-4f, 0f, 4f), new Vector3(6f, 0f, 0f), new Vector3(1f, 0f, 1f) })
            {
                var go = new GameObject("group");
                go.transform.position = position;
                objects.Add(go.AddComponent<WorkPositionProvider>());
            }
            try
            {
                // From the asserts, this rectangle takes in x and z of ±4 and (1,1) but not x 6,
                // and ignores the first object's height of 50.
                Rect viewRange = new Vector3(0f, 0f, 0f).ToVector2XZ().FromPosition(10f);
                var finder = new EnumerableObjectsFinder<WorkPositionProvider>(objects);

                Assert.Equal(objects.Take(2).Append(objects[3]), finder.GetObjectsIn(viewRange));
                // The filter keeps objects with positive x at ground height, which leaves only the
                // last one.
                Assert.Equal(new[] { objects[3] }, finder.GetObjectsIn(viewRange, o => o.transform.position.x > 0f && o.transform.position.y < 1f));
            }
            finally
            {
                objects.ForEach(o => Object.DestroyImmediate(o.gameObject));
            }
        }

        [Fact]
        public void CullingGroupsAreFoundByOverlapUntilRemoved()
        {
            var house = new GameObject("house").AddComponent<ObjectCullingGroup>();
            var farm = new GameObject("farm").AddComponent<ObjectCullingGroup>();
            try
            {
                house.transform.position = new Vector3(5f, 0f, 5f);
                house.SetSize(10f);
                farm.transform.position = new Vector3(32f, 0f, 32f);
                farm.SetSize(4f);
                var finder = new RTreeObjectsFinder<ObjectCullingGroup>();
                finder.Add(house);
                finder.Add(farm);

                // The 4×4 query at (8,8) overlaps the house of size 10 at (5,5) but not the farm
                // at (32,32); the 40×40 query reaches both.
                Assert.Equal(new[] { house }, finder.GetObjectsIn(new Rect(8f, 8f, 4f, 4f)));
                Assert.Equal(2, finder.GetObjectsIn(new Rect(0f, 0f, 40f, 40f)).Count());
                finder.Remove(house);
                Assert.Empty(finder.GetObjectsIn(new Rect(8f, 8f, 4f, 4f)));
            }
            finally
            {
                Object.DestroyImmediate(house.gameObject);
                Object.DestroyImmediate(farm.gameObject);
            }
        }
    }
}
