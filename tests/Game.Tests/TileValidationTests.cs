/*
 * Checks tile requirement classes against hand-built TileStats and pins Comparison.Compare's
 * operators, including its float tolerance. Each requirement's Validate receives both the zone
 * stats and the centre tile stats, and the cases show which of the two each requirement reads.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Data.Dto;
using MapTiler.TileValidation;
using MapTiler.TileValidation.Requirement;
using Xunit;
using Op = MapTiler.TileValidation.Comparison.ComparisonOperators;

namespace Game.Tests
{
    public class TileValidationTests
    {
        /// <summary>
        /// Each building adds 100 volume, so 90 buildings give a total volume of 9000.
        /// </summary>
        private static TileStats Stats(int buildings, params (string type, float area)[] landusages)
        {
            var stats = new TileStats { buildings = new TileBuildings { count = buildings, totalVolume = buildings * 100f } };
            foreach (var (type, area) in landusages)
            {
                stats.landusages.Add(new TileLandusage { type = type, area = area });
            }
            return stats;
        }

        [Fact]
        public void RequirementsReadTheZoneOrTheCentreTile()
        {
            TileStats zone = Stats(90, ("forest", 0.5f), ("water", 0.25f));
            TileStats centre = Stats(4);

            Assert.True(new BuildingsCount { comparisonOperator = Op.IsGreaterOrEqual, value = 90 }.Validate(zone, centre));
            // This reads the centre's 4, and 4 > 4 is false; the zone's 90 would have passed.
            Assert.False(new CenterTileBuildingsCount { comparisonOperator = Op.IsGreater, value = 4 }.Validate(zone, centre));
            Assert.True(new BuildingsVolume { comparisonOperator = Op.Equal, value = 9000 }.Validate(zone, centre));
            Assert.True(new LandusageAreaCount { landusageType = "water", comparisonOperator = Op.Equal, value = 0.25f }.Validate(zone, centre));
            // A land use type missing from the list counts as area 0.
            Assert.True(new LandusageAreaCount { landusageType = "farmland", comparisonOperator = Op.IsLessOrEqual, value = 0f }.Validate(zone, centre));
            Assert.True(new LandusageExist { landusageType = "forest" }.Validate(zone, centre));
            // A null landusages list makes the existence check fail.
            Assert.False(new LandusageExist { landusageType = "forest" }.Validate(new TileStats { landusages = null }, centre));
            Assert.True(new SpecificLandusageTypes { landusageType = new List<string> { "water" } }.Validate(Stats(0, ("water", 1f)), centre));
            // With forest beside water the check fails, even though water is present.
            Assert.False(new SpecificLandusageTypes { landusageType = new List<string> { "water" } }.Validate(zone, centre));
            // Stats sets no road figures, and fewer than 1 road passes.
            Assert.True(new RoadsCount { comparisonOperator = Op.IsLess, value = 1 }.Validate(zone, centre));
        }

        [Fact]
        public void ComparisonToleratesTinyAreaDifferencesOnly()
        {
            // A difference of 0.00005 counts as equal, while 0.001 does not.
            Assert.True(Comparison.Compare(1.00005f, 1f, Op.Equal));
            Assert.False(Comparison.Compare(1.001f, 1f, Op.Equal));
            Assert.False(Comparison.Compare(3, 3, Op.IsLess));
            Assert.True(Comparison.Compare(3f, 3f, Op.IsLessOrEqual));
            // An operator value outside the defined ones compares as false.
            Assert.False(Comparison.Compare(3, 3, (Op)99));
        }
    }
}
