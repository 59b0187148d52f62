/*
 * Checks how DifficultyLevelCalculator.Get turns three settings into a level: the first two make
 * the game easier as they rise, the third makes it harder, and values outside 0 to 4 still land on
 * the end levels.
 */
using GameCustomization;
using Xunit;
using Level = GameCustomization.DifficultyLevelCalculator.DifficultyLevel;

namespace Game.Tests
{
    public class GameCustomizationTests
    {
        [Fact]
        public void MorePeopleAndResourcesEaseTheGameAndBiggerHordesHardenIt()
        {
            Assert.Equal(Level.Medium, DifficultyLevelCalculator.Get(2, 2, 2));
            Assert.Equal(Level.VeryEasy, DifficultyLevelCalculator.Get(4, 4, 0));
            // 4, 4, 4 gives Easy, while 2, 2, 2 gives Medium, so equal settings do not all give
            // the same level.
            Assert.Equal(Level.Easy, DifficultyLevelCalculator.Get(4, 4, 4));
            Assert.Equal(Level.VeryHard, DifficultyLevelCalculator.Get(0, 0, 4));
            Assert.Equal(Level.Hard, DifficultyLevelCalculator.Get(1, 2, 4));
            Assert.Equal(Level.VeryHard, DifficultyLevelCalculator.Get(-9, 0, 9));
            Assert.Equal(Level.VeryEasy, DifficultyLevelCalculator.Get(9, 9, 0));
        }
    }
}
