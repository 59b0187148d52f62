using System;
using System.Collections.Generic;
using Commands;
using Serialization;
using UI.EscMenu;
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
            bool saved = false;
            container.Resolve<SignalBus>().Subscribe<OnSavedSignal>(() => saved = true);
            container.Resolve<GameConsoleCommandHandler>().SaveGame();
            yield return () => saved;
            string save = SaveHandler.LastMapPlayed;
            // The escape menu's exit to the menu.
            ScenesManager.GoToMenu(true);
            yield return () => SceneManager.GetActiveScene().name == "Main" && Object.FindObjectOfType<MenuCanvas>() != null;
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ContinueGame");
            yield return Play.Started;
            Assert.True(SaveHandler.MarkedToLoadSave);
            Assert.Equal(save, SaveHandler.LastMapPlayed);
        }
    }
}
