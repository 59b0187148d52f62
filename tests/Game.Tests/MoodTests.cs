using System;
using System.Collections.Generic;
using Gameplay.Mood;
using Opencoding.CommandHandlerSystem;
using Xunit;

namespace Game.Tests
{
    public class MoodTests
    {
        [Fact]
        public void AMoodModifierChangesTheMoodAndThePanelOpensOnHover() => Play.Run(NewCitizen);

        private static IEnumerable<Func<bool>> NewCitizen()
        {
            yield return Play.Started;
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("UnlockContent mood"));
            float before = MoodController.CurrentMood;

            Assert.True(CommandHandlers.ExecuteCommand("AddMoodModifier NewCitizen"));

            Assert.Equal(before + 5f, MoodController.CurrentMood);

            // The mood panel opens while the pointer is over the mood bar, and only then.
            var mood = UnityEngine.Object.FindObjectOfType<MoodCanvas>();
            var panel = (UnityEngine.Component)Play.Get(mood, "_moodPanelParent");
            Assert.False(panel.gameObject.activeSelf);
            mood.OnPointerEnter(null);
            Assert.True(panel.gameObject.activeSelf);
            mood.OnPointerExit(null);
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}
