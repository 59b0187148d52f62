/*
 * Checks the default acceptance curve of ImmigrantsSettings: the multiplier stays 1 up to a size
 * of 100, falls to 0.55 at 300 and to 0.1 at 2000, and the total chance is 0.9.
 */
using Gameplay.Immigrants;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ImmigrantsTests
    {
        [Fact]
        public void BiggerSettlementsTakeImmigrantGroupsLessReadily()
        {
            var settings = ScriptableObject.CreateInstance<ImmigrantsSettings>();

            // No field is set, so every expected value comes from the defaults of a newly created
            // asset.
            Assert.Equal(1f, settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(0));
            Assert.Equal(1f, settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(100), 4);
            Assert.Equal(0.55f, settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(300), 4);
            Assert.Equal(0.1f, settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(2000), 4);
            Assert.Equal(0.9f, settings.GetTotalChance(), 4);
            Object.DestroyImmediate(settings);
        }
    }
}
