using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: does the Unity player's part for the game's own classes. It runs the project context,
    /// loads the first scene, calls the game's load-time methods and drives the frame loop until the game
    /// quits. The command line reaches the game as it is (LoadTile_x_y[_zoom] goes straight to a game), and each
    /// line on standard input reaches the debug console as a typed command;
    /// HOST_FRAMES caps the number of frames and HOST_DT fixes the frame time in seconds, else frames
    /// follow real time.
    /// </summary>
    public static class Program
    {
        private const double FrameTime = 1.0 / 60.0;

        public static int Main(string[] args)
        {
            // The player's user folder, which Windows always names and the game finds its log under.
            Environment.SetEnvironmentVariable("USERPROFILE",
                Environment.GetEnvironmentVariable("USERPROFILE") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            int frameCap = (int)Setting("HOST_FRAMES");
            float fixedTime = Setting("HOST_DT");
            bool quit = false;
            Application.quitting += () => quit = true;

            Scenes.Register();
            Scenes.RunProjectContext();
            Open();
            // With no keyboard, each line typed on standard input goes to the debug console as a typed command line.
            var typed = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    typed.Enqueue(line);
                }
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            int frame = 0;
            while (!quit && (frameCap <= 0 || frame < frameCap))
            {
                float deltaTime = fixedTime;
                if (deltaTime <= 0f)
                {
                    double wait = last + FrameTime - clock.Elapsed.TotalSeconds;
                    if (wait > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(wait));
                    }
                    double now = clock.Elapsed.TotalSeconds;
                    deltaTime = (float)(now - last);
                    last = now;
                }
                while (typed.TryDequeue(out string line))
                {
                    PlayerLoopRunner.RunInLoop(() => Opencoding.CommandHandlerSystem.CommandHandlers.ExecuteCommand(line));
                }
                PlayerLoopRunner.RunFrame(deltaTime);
                frame++;
            }

            if (!quit)
            {
                // Closing the player at the frame cap quits as the game would: preferences saved, quitting raised.
                Application.Quit();
            }
            bool started = ZenjectExtensions.Installers.GameInitializer.IsGameStarted;
            // The player then closes, destroying what is left.
            Scenes.Guard(PlayerLoopRunner.DestroyAll);
            Console.WriteLine("Host: " + frame + " frames, scene " + SceneManager.GetActiveScene().name + ", game started: " + started);
            return 0;
        }

        /// <summary>
        /// Starts the map server stand-in at the ServersConfig address before the game can send to it; when another game
        /// holds that port, it listens on a free one, and the game's servers are pointed there, so each game is answered
        /// by its own server.
        /// </summary>
        public static void StartMapServer()
        {
            var servers = JutsuGamesConfig.Runtime.Configs.GetConfig<MapOperator.Runtime.Configs.ServersConfig>();
            string url = servers.GenerateServers[0].Url;
            while (true)
            {
                try
                {
                    MapServer.MapServer.Start(url);
                    break;
                }
                catch (System.Net.HttpListenerException)
                {
                    var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                    probe.Start();
                    url = "http://localhost:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
            }
            servers.GenerateServers.Concat(servers.StorageServers).ToList().ForEach(server => server.Url = url);
        }

        /// <summary>Loads the first scene and calls the game's load-time methods inside the frame loop's context, as the engine does.</summary>
        public static void Open()
        {
            PlayerLoopRunner.RunInLoop(() =>
            {
                SceneManager.LoadScene(0);
                foreach (MethodInfo method in LoadMethods())
                {
                    Scenes.Guard(() => method.Invoke(null, null));
                }
            });
        }

        /// <summary>The game's [RuntimeInitializeOnLoadMethod] methods, run after the first scene loads.</summary>
        private static MethodInfo[] LoadMethods()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            return typeof(JutsuGamesConfig.Runtime.Config).Assembly.GetTypes().SelectMany(t => t.GetMethods(statics))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToArray();
        }

        private static float Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
