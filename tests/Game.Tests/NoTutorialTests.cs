/*
 * Starts from the menu with the location offer turned off and waits for the menu's console
 * handler. It then switches tutorial and story off and loads tile 9404,12519 at zoom 15, and
 * checks that the saved events system data records both the no-tutorial and the no-story init
 * events.
 */
using System;
using System.Collections.Generic;
using Commands;
using EventsSystem;
using Serialization;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class NoTutorialTests
    {
        [Fact]
        public void ANewGameWithTutorialAndStoryOffStarts() => Play.Run(StartWithoutTutorialAndStory, "");

        private static IEnumerable<Func<bool>> StartWithoutTutorialAndStory()
        {
            Play.NeverOfferLocation();
            MenuConsoleCommandsHandler console = null;
            yield return () => (console = Object.FindObjectOfType<MenuConsoleCommandsHandler>()) != null;
            // The typed console lines SetNoTutorialMode true, SetNoStoryMode true and LoadTile 9404 12519 15.
            console.SetNoTutorialMode(true);
            console.SetNoStoryMode(true);
            console.LoadTile(9404, 12519, 15);
            yield return Play.Started;

            EventsSystemSerializedData events = SaveHandler.SaveData.EventsSystemSerializedData;
            Assert.True(events.IsEventAppeared("evt_no_tutorial_init"));
            Assert.True(events.IsEventAppeared("evt_no_story_init"));
        }
    }
}
