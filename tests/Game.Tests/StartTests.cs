/*
 * Launches the host program as a separate dotnet process and checks its exit code, its empty
 * standard error and the lines it printed. The frame count, the fixed time step and a throwaway
 * data folder are passed through its environment. Run creates that folder's path per call and
 * deletes the folder afterwards whatever the outcome.
 */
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
            // With no arguments and 120 frames, the host must report the Main scene and write
            // PlayerPrefs.json into the temp data folder.
            Run("", 120, (lines, data) =>
            {
                Assert.Contains(lines, line => line.StartsWith("Host: 120 frames, scene Main"));
                Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.json")));
            });
        }

        [Fact]
        public void LoadTileShortcutStartsAGameOnThatTile()
        {
            // 1500 frames at 0.05 seconds each is 75 seconds of game time for the tile to load and
            // the game to start.
            Run("LoadTile_9404_12519", 1500, (lines, data) =>
            {
                Assert.Contains(lines, line => line == "Host: 1500 frames, scene Game, game started: True");
                Assert.DoesNotContain(lines, line => line.StartsWith("Exception:"));
            });
        }

        private static void Run(string arguments, int frames, Action<string[], string> check)
        {
            // The GUID in "N" form has no hyphens and makes the folder unique to each run.
            string data = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
            // The assembly path is quoted so that spaces in it stay a single argument.
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Program).Assembly.Location + "\" " + arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOST_FRAMES"] = frames.ToString();
            start.Environment["HOST_DT"] = "0.05";
            // Both the persistent data path and the user profile point into the temp folder, so
            // files the host writes under either are removed afterwards.
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            start.Environment["USERPROFILE"] = data;
            try
            {
                using var game = Process.Start(start);
                // Standard error is read asynchronously while standard output is read to its end,
                // so neither pipe can fill up and stall the process.
                var errors = game.StandardError.ReadToEndAsync();
                string[] lines = game.StandardOutput.ReadToEnd().Split('\n');
                // The process gets 120000 ms, two minutes, to exit.
                Assert.True(game.WaitForExit(120000));

                Assert.Equal(0, game.ExitCode);
                Assert.Equal(string.Empty, errors.Result);
                check(lines, data);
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
