using Commands;
using Commands.Attributes;
using Opencoding.CommandHandlerSystem;
using Xunit;

namespace Game.Tests
{
    public class ConsoleCommandTests
    {
        private class Commands
        {
            public int Spawned;
            public int FullOnly;

            [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Alpha)]
            public void SpawnHorde(int count = 3)
            {
                Spawned += count;
            }

            [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Full)]
            public void FullOnlyCommand()
            {
                FullOnly++;
            }
        }

        [Fact]
        public void RegisteredCommandsRunFromTypedLinesUntilUnregistered()
        {
            var commands = new Commands();
            CommandsRegistrar.RegisterCommands(commands);
            try
            {
                Assert.True(CommandHandlers.ExecuteCommand("SpawnHorde 5"));
                Assert.True(CommandHandlers.ExecuteCommand("SpawnHorde"));
                Assert.Equal(8, commands.Spawned);

                Assert.False(CommandHandlers.ExecuteCommand("SpawnHorde many"));
                Assert.False(CommandHandlers.ExecuteCommand("FullOnlyCommand"));
                Assert.Equal(0, commands.FullOnly);
            }
            finally
            {
                CommandsRegistrar.UnregisterCommands(commands);
            }

            Assert.False(CommandHandlers.ExecuteCommand("SpawnHorde 1"));
            Assert.Equal(8, commands.Spawned);
        }
    }
}
