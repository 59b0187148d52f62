/*
 * Checks that ServerConnection reports the map server as online only for a successful status
 * answer. Ping points the first storage server at a local HTTP stub, injects that config into the
 * private serversConfig field while the host is inactive, then pumps frames until the ping
 * callback fires.
 */
using System.Diagnostics;
using System.Reflection;
using Gameplay;
using MapOperator.Runtime.Configs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServerConnectionTests
    {
        private static bool? Ping(int status)
        {
            // The stub gives the status path the given code and answers every other path with 404.
            // Because the URL ends in /storage, a true result for 200 means the ping reached that
            // path from the server root.
            using var server = new LocalServer(path => (path == "/map-operator-server/status" ? status : 404, new byte[0]));
            var config = ScriptableObject.CreateInstance<ServersConfig>();
            config.StorageServers[0].Url = server.Url + "/storage";
            var host = new GameObject("server connection");
            // Components on an inactive GameObject get no Awake or OnEnable, so the config field
            // is set before ServerConnection starts.
            host.SetActive(false);
            try
            {
                var connection = host.AddComponent<ServerConnection>();
                typeof(ServerConnection).GetField("serversConfig", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connection, config);
                host.SetActive(true);

                bool? online = null;
                connection.PingServer(result => online = result);
                var clock = Stopwatch.StartNew();
                // This waits at most 10 seconds of wall time, running 0.02-second frames; if the
                // callback never fires, Ping returns null and the assertion fails.
                while (online == null && clock.ElapsedMilliseconds < 10000)
                {
                    PlayerLoopRunner.RunFrame(0.02f);
                }
                return online;
            }
            finally
            {
                Object.DestroyImmediate(host);
                Object.DestroyImmediate(config);
            }
        }

        [Fact]
        public void MapServerCountsAsOnlineOnlyWhenItsStatusAnswersWell()
        {
            Assert.True(Ping(200));
            Assert.False(Ping(503));
        }
    }
}
