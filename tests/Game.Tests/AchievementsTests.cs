/*
 * Checks that the achievements system sets up its build trigger while the map is generated and
 * counts the HQ toward it once the game has started, and that a trigger made for an achievement
 * already unlocked can be disposed. Each test hands Play.Run an iterator of conditions, starting
 * with Play.Started, and then works on the single AchievementsManager in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AchievementsTests
    {
        private const string Build = "[Achievements] Progress of <b>achiv_build</b>: ";

        [Fact]
        public void GeneratedMapSetsUpTheTriggersAndTheBuildOneCountsTheHq()
        {
            string[] lines = Play.Run(AskBuildProgress);
            // The progress logged as the map is generated, then the progress asked once the HQ stands.
            string[] progress = lines.Where(l => l.StartsWith(Build)).ToArray();
            Assert.Equal(2, progress.Length);
            // Only the text up to the slash is compared, so the total that the progress is counted
            // against does not affect the test.
            Assert.StartsWith(Build + "0/", progress[0]);
            Assert.StartsWith(Build + "1/", progress[1]);
            // The line logged right after the second progress line, once trimmed, names the
            // building that was counted.
            Assert.Equal("bld_hq", lines[Array.IndexOf(lines, progress[1]) + 1].Trim());
        }

        private static IEnumerable<Func<bool>> AskBuildProgress()
        {
            yield return Play.Started;
            var manager = Object.FindObjectOfType<AchievementsManager>();
            Assert.NotNull(manager.AchievementsData);
            manager.LogAchievementProgress("achiv_build");
        }

        [Fact]
        public void TriggerForAnAchievementAlreadyUnlockedIsDisposedQuietly() => Play.Run(DisposeUnlockedTrigger);

        private static IEnumerable<Func<bool>> DisposeUnlockedTrigger()
        {
            yield return Play.Started;
            var manager = Object.FindObjectOfType<AchievementsManager>();
            // Once the build achievement is unlocked, a trigger made for it starts completed.
            manager.UnlockAchievement("achiv_build");
            var trigger = new BuildingsConstructedAchievementTrigger(manager, "achiv_build");
            Assert.True(trigger.IsCompleted);
            // The test passes as long as disposing the already completed trigger throws nothing.
            trigger.Dispose();
        }
    }
}
