using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsAndReachesTheMenu()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Program).Assembly.Location + "\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOST_FRAMES"] = "120";
            start.Environment["HOST_DT"] = "0.02";
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            try
            {
                using var game = Process.Start(start);
                var errors = game.StandardError.ReadToEndAsync();
                string[] lines = game.StandardOutput.ReadToEnd().Split('\n');
                Assert.True(game.WaitForExit(60000));

                Assert.Equal(0, game.ExitCode);
                Assert.Equal(string.Empty, errors.Result);
                Assert.Contains(lines, line => line.StartsWith("Host: 120 frames, scene Main"));
                Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.json")));
            }
            finally
            {
                if (Directory.Exists(data))
                {
                    Directory.Delete(data, true);
                }
            }
        }
    }
}
