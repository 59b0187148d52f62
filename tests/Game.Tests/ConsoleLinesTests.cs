/*
 * Runs console lines inside the started game. The first test checks that a locked command fails
 * until EnableCheats has had three frames. It then checks that the version label and the next save
 * are both marked as cheated. The second test converts the HQ's world position to latitude and
 * longitude and spawns a squad at that point.
 */
using System;
using System.Collections.Generic;
using Commands;
using Controllers;
using Controllers.Time;
using Gameplay.Units;
using MapEssentials;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using Opencoding.CommandHandlerSystem;
using Serialization;
using TMPro;
using UnityEngine;
using Utilities;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ConsoleLinesTests
    {
        [Fact]
        public void TypedLinesUnlockCheatsAndRunThemInTheGame() => Play.Run(TypeLines);

        private static IEnumerable<Func<bool>> TypeLines()
        {
            yield return Play.Started;
            // Locked until cheats are on.
            Assert.False(CommandHandlers.ExecuteCommand("SetDay 5"));
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            // SetDay is retried only after three frames have run.
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("SetDay 5"));
            Assert.Equal(5, TimeController.Day);

            // The version label is marked, and a save made now records that cheats were on.
            Assert.Equal(Application.version + VersionText.CheatSymbol,
                ((TextMeshProUGUI)Play.Get(Object.FindObjectOfType<VersionText>(), "_textMesh")).text);
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            bool saved = false;
            container.Resolve<SignalBus>().Subscribe<OnSavedSignal>(() => saved = true);
            container.Resolve<GameConsoleCommandHandler>().SaveGame();
            // The test waits for OnSavedSignal before it reads the save info from the last played
            // map's folder.
            yield return () => saved;
            Assert.True(SaveHandler.LoadSaveInfoByDirPath(SaveHandler.GetLastPlayedMapDirectory()).CheatsEnabled);
        }

        [Fact]
        public void ASquadSpawnedAtTheHqsLatLonStandsByTheHq() => Play.Run(SpawnAtHqLatLon);

        private static IEnumerable<Func<bool>> SpawnAtHqLatLon()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Vector3 hq = BuildingsController.MainHeadquarter.transform.position;
            // The SpawnSquadAtLatLon line, given the HQ's latitude and longitude.
            GeoCoordinate geo = MercatorGrid.MetersToLatLon(container.Resolve<Map>().Mapper.ToGeoMeterCoordinate(hq));
            Group squad = container.Resolve<GameConsoleCommandHandler>().SpawnSquadAtLatLon(geo.Latitude, geo.Longitude);
            yield return Play.Frames(3);
            // Only x and z are compared, so any difference in height is ignored.
            Assert.InRange(Vector2.Distance(new Vector2(squad.Position.x, squad.Position.z), new Vector2(hq.x, hq.z)), 0f, 50f);
        }
    }
}
