using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests that touch the engine stand-in's shared state (objects, frames, saved files) run one at a time,
    /// with the persistent data folder pointed at a temporary folder removed afterwards.
    /// </summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<TempDataFolder>
    {
    }

    public sealed class TempDataFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public TempDataFolder()
        {
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Directory.Delete(Path, true);
        }
    }
}
