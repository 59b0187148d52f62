/*
 * Checks ObjectCullingGroup with five houses and two groups that share one house, advancing frames
 * by hand with PlayerLoopRunner; every object the test made is destroyed in finally.
 */
using System.Collections.Generic;
using System.Linq;
using MapEssentials.TileCulling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MapCullingTests
    {
        [Fact]
        public void GroupsHideTheirObjectsInBatchesWhileSharedOnesStayShown()
        {
            var near = new GameObject("near group").AddComponent<ObjectCullingGroup>();
            var far = new GameObject("far group").AddComponent<ObjectCullingGroup>();
            var houses = Enumerable.Range(0, 5).Select(i => new CullingObject(new GameObject("house " + i), CullingObject.DisableMode.GameObject)).ToList();
            var objects = new List<GameObject>(houses.Select(h => h.GameObject)) { near.gameObject, far.gameObject };
            try
            {
                near.maxDeactivatePerFrame = 2;
                houses.ForEach(h => near.AddObject(h, false));
                far.AddObject(houses[4], false);
                // House 3 is destroyed before culling starts, so the near group has to cope with a
                // destroyed member, and the count below leaves it out.
                Object.DestroyImmediate(houses[3].GameObject);

                near.SetState(false);
                // Counted right after SetState(false), before any frame has run: of the 4 live
                // houses, a batch of 2 is hidden at once, leaving 2 shown.
                int shownAfterFirstBatch = houses.Count(h => h.GameObject != null && h.GameObject.activeSelf);
                for (int i = 0; i < 3; i++)
                {
                    PlayerLoopRunner.RunFrame(0.02f);
                }

                Assert.Equal(2, shownAfterFirstBatch);
                // House 4 stays shown after three frames because the far group, which also holds
                // it, is still on; turning far off hides it at once.
                Assert.Equal(new[] { false, false, false, true }, new[] { 0, 1, 2, 4 }.Select(i => houses[i].GameObject.activeSelf));
                far.SetState(false);
                Assert.False(houses[4].GameObject.activeSelf);

                near.SetState(true);
                PlayerLoopRunner.RunFrame(0.02f);
                Assert.All(new[] { 0, 1, 2, 4 }, i => Assert.True(houses[i].GameObject.activeSelf));
            }
            finally
            {
                objects.ForEach(o => Object.DestroyImmediate(o));
            }
        }
    }
}
