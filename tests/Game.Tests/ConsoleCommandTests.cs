/*
 * Registers plain objects whose methods carry GameCommand and runs those methods as typed text
 * lines through CommandHandlers.ExecuteCommand. The tests cover argument parsing, the availability
 * filter, locked commands, unlocking with cheats, and unregistering. Registration and the cheats
 * event are static, so each test undoes its own registration in finally. This keeps later tests in
 * the Engine collection unaffected.
 */
using System;
using Commands;
using Commands.Attributes;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ConsoleCommandTests
    {
        private class Commands
        {
            /// <summary>
            /// These counters record how many times the commands ran and with what totals.
            /// </summary>
            public int Spawned;
            public int FullOnly;

            [GameCommand(Unlocked = true, CommandAvailability = CommandAvailability.Alpha)]
            public void SpawnHorde(int count = 3)
            {
                Spawned += count;
            }

            /// <summary>
            /// The test expects this Full-only command to be refused: its line returns false and
            /// FullOnly stays 0.
            /// </summary>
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

                // An argument that does not parse as an int makes the line fail and leaves the
                // counter at 8.
                Assert.False(CommandHandlers.ExecuteCommand("SpawnHorde many"));
                Assert.False(CommandHandlers.ExecuteCommand("FullOnlyCommand"));
                Assert.Equal(0, commands.FullOnly);
            }
            finally
            {
                CommandsRegistrar.UnregisterCommands(commands);
            }

            // Once the object is unregistered, the same line is rejected and the count stays
            // unchanged.
            Assert.False(CommandHandlers.ExecuteCommand("SpawnHorde 1"));
            Assert.Equal(8, commands.Spawned);
        }

        private class LockedCommands
        {
            public int Secrets;

            /// <summary>
            /// The method is both locked and private, so registration must pick up non-public
            /// methods too.
            /// </summary>
            [GameCommand(Unlocked = false, CommandAvailability = CommandAvailability.All)]
            private void RevealMap()
            {
                Secrets++;
            }
        }

        [Fact]
        public void CheatsUnlockLockedCommandsOnlyWithAConsoleAndOnlyOnce()
        {
            var commands = new LockedCommands();
            var console = new GameObject("console");
            int unlocks = 0;
            Action onUnlock = () => unlocks++;
            CommandsRegistrar.OnCheatsEnabled += onUnlock;
            CommandsRegistrar.RegisterCommands(commands);
            try
            {
                // Registering a second instance of a type that is already registered throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => CommandsRegistrar.RegisterCommands(new LockedCommands()));
                Assert.False(CommandHandlers.ExecuteCommand("RevealMap"));
                // Without a DebugConsoleController present, enabling cheats leaves RevealMap
                // locked, even after a frame has run.
                CommandHandlers.ExecuteCommand("EnableCheats");
                PlayerLoopRunner.RunFrame(0.02f);
                Assert.False(CommandHandlers.ExecuteCommand("RevealMap"));

                console.AddComponent<DebugConsoleController>();
                // With the console component added, EnableCheats succeeds. After three frames
                // RevealMap runs, the event has fired exactly once, and a second EnableCheats
                // returns false.
                Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
                for (int i = 0; i < 3; i++)
                {
                    PlayerLoopRunner.RunFrame(0.02f);
                }

                Assert.True(CommandHandlers.ExecuteCommand("RevealMap"));
                Assert.Equal(1, commands.Secrets);
                Assert.Equal(1, unlocks);
                Assert.False(CommandHandlers.ExecuteCommand("EnableCheats"));
            }
            finally
            {
                // OnCheatsEnabled is static, so the handler is removed here rather than outliving
                // this test.
                CommandsRegistrar.OnCheatsEnabled -= onUnlock;
                CommandsRegistrar.UnregisterCommands(commands);
                UnityEngine.Object.DestroyImmediate(console);
            }
        }
    }
}
