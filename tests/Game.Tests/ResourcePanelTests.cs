/*
 * Checks in a played game that hovering the resource panel's food group shows its two rows and
 * that leaving it hides them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ResourcePanelTests
    {
        [Fact]
        public void PointerOverAResourceGroupShowsItsResources() => Play.Run(HoverFood);

        private static IEnumerable<Func<bool>> HoverFood()
        {
            yield return Play.Started;
            // Single throws unless exactly one food group controller is in the scene.
            ResourcePanelGroupController food = Object.FindObjectsOfType<ResourcePanelGroupController>().OfType<ResourcePanelFoodGroupController>().Single();
            var rows = (List<ResourceUi>)Play.Get(food, "_resourceUis");
            Assert.Equal(2, rows.Count);
            Assert.DoesNotContain(rows, row => row.gameObject.activeSelf);
            // Null event data is passed; enter and exit run in the same frame, with no step
            // between them.
            food.OnPointerEnter(null);
            Assert.All(rows, row => Assert.True(row.gameObject.activeSelf));
            food.OnPointerExit(null);
            Assert.DoesNotContain(rows, row => row.gameObject.activeSelf);
        }
    }
}
