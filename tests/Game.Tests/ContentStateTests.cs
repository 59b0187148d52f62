/*
 * Exercises ContentStateController directly, without a scene. The tests cover unlocking by id, the
 * change event, saving and loading through the game's JSON serializer, and ValidateMissingContent
 * adding states that a save lacks. Both tests also check that unlocking leaves the ContentState
 * objects passed in untouched.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using GameJson = Utilities.JsonSerializer;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ContentStateTests
    {
        [Fact]
        public void UnlockedContentIsSavedAndContentAddedLaterJoinsLoadedSaves()
        {
            var initial = new List<ContentState> { new ContentState("radio_army"), new ContentState("farm_greenhouse") };
            var game = new ContentStateController(initial);
            var changed = new List<string>();
            game.OnContentStateChanged += content => changed.Add(content.Id);

            game.UnlockContentById("radio_army");
            // An unknown id is ignored: it stays locked and raises no OnContentStateChanged event.
            game.UnlockContentById("unknown");
            Assert.True(game.IsContentUnlocked("radio_army"));
            Assert.False(game.IsContentUnlocked("unknown"));
            Assert.False(initial[0].Unlocked);
            Assert.Equal(new[] { "radio_army" }, changed);

            string path = Path.Combine(Application.persistentDataPath, "content");
            try
            {
                GameJson.SaveJson(path, game);
                var loaded = GameJson.LoadJson<ContentStateController>(path);
                // law_autocracy is added after the save was made. Validation then takes the loaded
                // controller from 2 states to 3, keeping radio_army unlocked and the new state
                // locked.
                initial.Add(new ContentState("law_autocracy"));
                loaded.ValidateMissingContent(initial);

                Assert.Equal(3, loaded.ContentStatesCount);
                Assert.True(loaded.IsContentUnlocked("radio_army"));
                Assert.False(loaded.IsContentUnlocked("law_autocracy"));
                loaded.LockContentById("radio_army");
                Assert.False(loaded.IsContentUnlocked("radio_army"));
            }
            finally
            {
                // SaveJson writes to the path with DefaultExtension appended, so that is the file
                // removed here.
                File.Delete(path + GameJson.DefaultExtension);
            }
        }

        [Fact]
        public void UnlockingContentAddedToALoadedSaveLeavesTheInitialStatesLocked()
        {
            var initial = new List<ContentState> { new ContentState("radio_army") };
            var loaded = new ContentStateController(new List<ContentState>());
            loaded.ValidateMissingContent(initial);

            loaded.UnlockContentById("radio_army");
            Assert.True(loaded.IsContentUnlocked("radio_army"));
            Assert.False(initial[0].Unlocked);
        }
    }
}
