/*
 * Round-trips a mixed list of game data through the project's JSON save helper and checks that
 * each element comes back as its own runtime type with its values. The list is typed as object, so
 * SerializedMapObject, Health and TimeData can only come back as themselves if the saved JSON
 * records each element's type. The second test checks that a missing file under Resources fails
 * with a message naming the path from Missions on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gameplay.Units;
using Serialization.Data;
using Serialization.Data.MapObjects;
using UnityEngine;
using Xunit;
using GameJson = Utilities.JsonSerializer;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs classes in the same named collection one after another, so the tests here never
    /// create or destroy GameObjects in parallel with the other Engine tests.
    /// </summary>
    [Collection("Engine")]
    public class SaveLoadTests
    {
        [Fact]
        public void SavedStancesMapObjectsHealthAndClockLoadBackAsTheirOwnTypes()
        {
            var squad = new GameObject("squad");
            var loadedSquad = new GameObject("loaded squad");
            string path = Path.Combine(Application.persistentDataPath, "save");
            try
            {
                var stances = squad.AddComponent<StancesHandler>();
                stances.AddStance(GroupStanceId.HoldYourGround);
                stances.AddStance(GroupStanceId.FireAtWill);
                // Only FireAtWill is switched on, so after loading HoldYourGround must still be
                // present but inactive.
                stances.SetStateToStance(GroupStanceId.FireAtWill, true);

                var saved = new List<object>();
                // The stances go first in the list because the load reads them back with
                // GetRange(0, 2), and the later indexes 2, 3 and 4 assume exactly two stance
                // entries.
                foreach (GroupStance stance in stances.Stances.Values)
                {
                    saved.Add(new SerializedStance(stance));
                }
                saved.Add(new SerializedMapObject(new Vector3(1f, 2f, 3f), new Vector3(0f, 90f, 0f), Vector3.one));
                var health = new Health(80f);
                // Health starts at 80 and loses 30, so the loaded copy must show 50 Hp and still
                // 80 MaxHp.
                health.SubtractHp(30f, SubtractionHpReason.None);
                saved.Add(health);
                saved.Add(new TimeData(3600f, 172, 6, 2024, 20, 2f));
                GameJson.SaveJson(path, saved);

                var loaded = GameJson.LoadJson<List<object>>(path);
                var loadedStances = loadedSquad.AddComponent<StancesHandler>();
                int loadEvents = 0;
                loadedStances.OnStancesLoaded += () => loadEvents++;
                // The foreach casts each entry to SerializedStance, so it throws if either of the
                // first two entries came back as any other type.
                foreach (SerializedStance stance in loaded.GetRange(0, 2))
                {
                    loadedStances.AddLoadedStance(stance.Id, stance.IsActive);
                }

                // Each AddLoadedStance call raises OnStancesLoaded once, so two stances give two
                // events.
                Assert.Equal(2, loadEvents);
                Assert.True(loadedStances.IsActive(GroupStanceId.FireAtWill));
                Assert.False(loadedStances.IsActive(GroupStanceId.HoldYourGround));
                Assert.True(loadedStances.Stances.ContainsKey(GroupStanceId.HoldYourGround));
                var mapObject = Assert.IsType<SerializedMapObject>(loaded[2]);
                Assert.Equal(new Vector3(1f, 2f, 3f), mapObject.Position);
                Assert.Equal(new Vector3(0f, 90f, 0f), mapObject.Rotation);
                var loadedHealth = Assert.IsType<Health>(loaded[3]);
                Assert.Equal(50f, loadedHealth.Hp);
                Assert.Equal(80f, loadedHealth.MaxHp);
                var clock = Assert.IsType<TimeData>(loaded[4]);
                // Of the six constructor values, only day of year 172, day 20 and speed 2 are
                // compared.
                Assert.Equal((172, 20, 2f), (clock.DayOfYearInGame, clock.Day, clock.TimeSpeed));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(squad);
                UnityEngine.Object.DestroyImmediate(loadedSquad);
                // The file on disk is the given path with GameJson.DefaultExtension added, so
                // cleanup deletes that name.
                File.Delete(path + GameJson.DefaultExtension);
            }
        }

        [Fact]
        public void MissingResourcesJsonFailsWithItsPath()
        {
            // The path is built with the platform separator so that the message check sees the
            // same separators the loader uses.
            string path = "Resources" + Path.DirectorySeparatorChar + "Missions" + Path.DirectorySeparatorChar + "absent";

            // Loading a file that does not exist is expected to throw NullReferenceException, and
            // its message must name the path from Missions on, without the leading Resources
            // folder.
            var error = Assert.Throws<NullReferenceException>(() => GameJson.LoadJsonNonTypeHandling<SerializedStance>(path));
            Assert.Contains("Missions", error.Message);
            Assert.DoesNotContain("Resources", error.Message);
        }
    }
}
