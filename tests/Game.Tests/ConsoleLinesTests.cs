using System;
using System.Collections.Generic;
using Controllers.Time;
using Opencoding.CommandHandlerSystem;
using Xunit;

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
        }
    }
}
