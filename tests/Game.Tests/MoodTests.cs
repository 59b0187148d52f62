/*
 * Starts a game, enables cheats through the command console, waits three frames and then adds mood
 * modifiers by console. NewCitizen raises CurrentMood by 5, and two ChildDied modifiers bring a
 * worker's efficiency from 1 down to 0.5. Finally it calls the mood canvas's pointer handlers with
 * null and checks that the mood panel shows only between enter and exit.
 */
using System;
using System.Collections.Generic;
using Gameplay.Mood;
using Gameplay.Units.Characters;
using Opencoding.CommandHandlerSystem;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MoodTests
    {
        [Fact]
        public void AMoodModifierChangesTheMoodALowMoodSlowsTheWorkersAndThePanelOpensOnHover() => Play.Run(NewCitizen);

        private static IEnumerable<Func<bool>> NewCitizen()
        {
            yield return Play.Started;
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            float before = MoodController.CurrentMood;
            var worker = Object.FindObjectOfType<Character>();
            Assert.Equal(1f, worker.WorkerEfficiencyModifier);

            Assert.True(CommandHandlers.ExecuteCommand("AddMoodModifier NewCitizen"));
            // The mood is read before the command and compared after it, so only the +5 from
            // NewCitizen is checked, not an absolute value.
            Assert.Equal(before + 5f, MoodController.CurrentMood);

            Assert.True(CommandHandlers.ExecuteCommand("AddMoodModifier ChildDied"));
            Assert.True(CommandHandlers.ExecuteCommand("AddMoodModifier ChildDied"));
            Assert.Equal(0.5f, worker.WorkerEfficiencyModifier);

            // The mood panel opens while the pointer is over the mood bar, and only then.
            var mood = Object.FindObjectOfType<MoodCanvas>();
            var panel = (UnityEngine.Component)Play.Get(mood, "_moodPanelParent");
            Assert.False(panel.gameObject.activeSelf);
            mood.OnPointerEnter(null);
            Assert.True(panel.gameObject.activeSelf);
            mood.OnPointerExit(null);
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}
