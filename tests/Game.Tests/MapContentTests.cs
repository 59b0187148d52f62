/*
 * Starts a game with Play.Run, resolves the Map from the scene's Zenject container and checks that
 * it has roads, areas and points. It then checks that their counts match the children under
 * MapObjects/Roads and the LandsContainer's objects, and that the GatherableObjectContainer holds
 * an entry for every point's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using MapEssentials;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MapContentTests
    {
        [Fact]
        public void StartedMapHoldsRoadsALandAreaAndGatherableObjects() => Play.Run(MapContent);

        private static IEnumerable<Func<bool>> MapContent()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Map map = container.Resolve<Map>();
            Assert.NotEmpty(map.Data.Roads);
            Assert.NotEmpty(map.Data.Areas);
            Assert.NotEmpty(map.Data.Points);
            // Each road has its strip, each area its land, each point its gatherable object.
            Assert.Equal(map.Data.Roads.Count, GameObject.Find("MapObjects").transform.Find("Roads").childCount);
            Assert.Equal(map.Data.Areas.Count, container.Resolve<LandsContainer>().Objects.Count);
            var gatherables = container.Resolve<GatherableObjectContainer>();
            // Each point must be found by its ID; the object TryGet returns is not used.
            Assert.All(map.Data.Points, point => Assert.True(gatherables.TryGet(point.ID, out _)));
        }
    }
}
