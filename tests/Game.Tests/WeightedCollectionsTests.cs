/*
 * Plain unit tests, run without a game process, check that weighted picks follow their weights and
 * skip zero weights. They cover random picks from a list, picks by a given bias from a set, and
 * picks from a seeded generator.
 */
using System.Linq;
using Utilities.Collections;
using Xunit;
using Random = Unity.Mathematics.Random;

namespace Game.Tests
{
    [Collection("Engine")]
    public class WeightedCollectionsTests
    {
        [Fact]
        public void SwarmPicksSkipWeightlessEntriesAndGiveNothingWhenAllAreWeightless()
        {
            var swarms = new WeightedList<string>();
            swarms.Add("never", 0f);
            swarms.Add("runners", 1f);
            swarms.Add("brutes", 3f, true);

            var picks = Enumerable.Range(0, 400).Select(_ => swarms.Next()).ToList();
            Assert.DoesNotContain("never", picks);
            // "brutes" has weight 3 of a total of 4, about 300 of 400 picks, and the range allows
            // 60 either way.
            Assert.InRange(picks.Count(p => p == "brutes"), 240, 360);

            swarms.Clear();
            swarms.Add("never", 0f, true);
            Assert.Null(swarms.Next());
        }

        [Fact]
        public void WeightedSetPicksByCumulativeWeight()
        {
            var set = new DynamicWeightedSet<string>();
            Assert.Null(set.GetRandomElementByBias(0.5f));
            set.Add("a", 2f);
            set.Add("skipped", 0f);
            set.Add("b", 3f);

            Assert.Equal("a", set.GetRandomElementByBias(0f));
            Assert.Equal("a", set.GetRandomElementByBias(0.39f));
            // The total weight is 5, so "a" covers biases below 2/5 = 0.4: 0.39 × 5 = 1.95 falls
            // in "a", while 0.4 × 5 = 2 is the first point of "b".
            Assert.Equal("b", set.GetRandomElementByBias(0.4f));
            Assert.Equal("b", set.GetRandomElementByBias(1f));

            var weightless = new DynamicWeightedSet<string>();
            weightless.Add("only", 0f);
            weightless.Add("other", 0f);
            Assert.Contains(weightless.GetRandomElementByBias(0.7f), new[] { "only", "other" });
        }

        [Fact]
        public void PicksFromOneGeneratorVaryFromCallToCall()
        {
            var set = new DynamicWeightedSet<string>();
            set.Add("a", 1f);
            set.Add("b", 1f);
            set.Add("c", 1f);
            var random = new Random(7);

            // Because the generator is passed by ref, its state moves on with each call, so the 20
            // picks are expected to reach all three entries.
            var picks = Enumerable.Range(0, 20).Select(_ => set.GetRandomElement(ref random)).Distinct();
            Assert.Equal(3, picks.Count());

            var days = Enumerable.Range(0, 20).Select(_ => Utilities.EnumUtilities.RandomEnum<System.DayOfWeek>(ref random)).Distinct();
            Assert.True(days.Count() > 1);
        }
    }
}
