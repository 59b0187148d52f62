/*
 * Checks a 10-wood objective: metal updates are ignored, and wood updates of 12 then −2 total
 * exactly 10, which meets it.
 */
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Xunit;

namespace Game.Tests
{
    public class ResourceObjectiveTests
    {
        [Fact]
        public void ObjectiveCountsOnlyItsResourceAndIsMetAtTheTarget()
        {
            var objective = new ResourceObjective { resourceType = ResourceID.res_wood, value = 10f };

            Assert.False(objective.TryUpdateQuantityState(ResourceID.res_metal, 50f));
            Assert.False(objective.CheckCondition());
            Assert.True(objective.TryUpdateQuantityState(ResourceID.res_wood, 12f));
            Assert.True(objective.TryUpdateQuantityState(ResourceID.res_wood, -2f));
            Assert.True(objective.CheckCondition());
        }
    }
}
