/*
 * Saves a running game that holds a spawned horde, exits to the menu, and loads the save back with
 * the menu's ContinueGame. Horde positions are recorded once every VirtualGroup has moved off the
 * origin. After the load they are compared against the positions found in the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commands;
using Gameplay.Units.Spawning;
using Gameplay.Units.Virtual;
using Serialization;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;
using ZenjectExtensions.Installers;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ContinueGameTests
    {
        [Fact]
        public void ContinueLoadsTheLastSaveIntoTheGame() => Play.Run(SaveThenContinue);

        private static IEnumerable<Func<bool>> SaveThenContinue()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            // A horde on its way, out of the zone.
            container.Resolve<SwarmSpawner>().SpawnSwarm();
            // Waits until every group has a position other than Vector3.zero before recording the
            // positions.
            yield return () => Object.FindObjectsOfType<VirtualGroup>().All(group => group.Position != Vector3.zero);
            Vector3[] hordes = Object.FindObjectsOfType<VirtualGroup>().Select(group => group.Position).ToArray();
            bool saved = false;
            container.Resolve<SignalBus>().Subscribe<OnSavedSignal>(() => saved = true);
            container.Resolve<GameConsoleCommandHandler>().SaveGame();
            yield return () => saved;
            // LastMapPlayed is read as the save's name only after OnSavedSignal has arrived.
            string save = SaveHandler.LastMapPlayed;
            // The escape menu's exit to the menu.
            ScenesManager.GoToMenu(true);
            yield return () => SceneManager.GetActiveScene().name == "Main" && Object.FindObjectOfType<MenuCanvas>() != null;
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ContinueGame");
            yield return Play.Started;
            Assert.True(SaveHandler.MarkedToLoadSave);
            Assert.Equal(save, SaveHandler.LastMapPlayed);
            // Each horde is back where it was.
            VirtualGroup[] loaded = Object.FindObjectsOfType<VirtualGroup>();
            Assert.Equal(hordes.Length, loaded.Length);
            // Each loaded group must lie within 5 units of some recorded position. Groups are
            // matched to the nearest recorded position, not one to one.
            Assert.All(loaded, group => Assert.InRange(hordes.Min(horde => Vector3.Distance(horde, group.Position)), 0f, 5f));
        }
    }
}
