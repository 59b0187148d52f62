using System;
using System.Collections.Generic;
using Gameplay.Mood;
using Xunit;

namespace Game.Tests
{
    public class MoodTests
    {
        [Fact]
        public void AMoodModifierChangesTheMood() => Play.Run(NewCitizen);

        private static IEnumerable<Func<bool>> NewCitizen()
        {
            yield return Play.Started;
            Assert.False(GameCommands.Handler().IsContentUnlocked("mood"));
            GameCommands.Handler().UnlockContent("mood");
            float before = MoodController.CurrentMood;

            GameCommands.Handler().AddMoodModifier("NewCitizen");

            Assert.Equal(before + 5f, MoodController.CurrentMood);
        }
    }
}
