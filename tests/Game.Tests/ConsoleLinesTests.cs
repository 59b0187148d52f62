using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Controllers.Time;
using Opencoding.CommandHandlerSystem;
using Xunit;

namespace Game.Tests
{
    public class ConsoleLinesTests
    {
        [Fact]
        public void TypedLinesUnlockCheatsAndRunThemInTheGame() => Play.Run(TypeLines);

        [Fact]
        public void LinesOnTheHostsStandardInputReachTheConsole()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-console-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Program).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["HOST_FRAMES"] = "100";
            start.Environment["HOST_DT"] = "0.05";
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            start.Environment["USERPROFILE"] = data;
            try
            {
                using Process host = Process.Start(start);
                host.StandardInput.WriteLine("ShowFps");
                host.StandardInput.WriteLine("NoSuchCommand 1");
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Contains("Game Console - Command executed: ShowFps", output);
                Assert.Contains("Error: Unknown command: NoSuchCommand", output);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        private static IEnumerable<Func<bool>> TypeLines()
        {
            yield return Play.Started;
            // Locked until cheats are on.
            Assert.False(CommandHandlers.ExecuteCommand("SetDay 5"));
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("SetDay 5"));
            Assert.Equal(5, TimeController.Day);
            Assert.False(CommandHandlers.ExecuteCommand("SetDay five"));
        }
    }
}
