using System;
using System.Collections.Generic;
using Commands;
using Controllers.Time;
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
            yield return () => saved;
            Assert.True(SaveHandler.LoadSaveInfoByDirPath(SaveHandler.GetLastPlayedMapDirectory()).CheatsEnabled);
        }
    }
}
