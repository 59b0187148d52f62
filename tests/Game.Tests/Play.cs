using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays a job as the player would, in a game of its own: the test starts this assembly as a process that starts
    /// the game as host/ does (its map server on a port of its own, its saves in a temporary folder) and steps the job once
    /// a frame inside the frame loop. A job is a static iterator of a test class; each step it yields is a condition
    /// it waits for. The job fails on an exception, and when it still waits at the frame cap.
    /// </summary>
    public static class Play
    {
        public const string Tile = "LoadTile_9404_12519";
        private const float FrameTime = 0.05f;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Runs the job in a game started with the arguments; returns what the game printed. A data folder given is left
        /// for the next start; else the game's temporary one is removed.
        /// </summary>
        public static string[] Run(Func<IEnumerable<Func<bool>>> job, string arguments = Tile, int frames = 20000, string data = null)
        {
            MethodInfo method = job.Method;
            bool temporary = data == null;
            data ??= Path.Combine(Path.GetTempPath(), "game-play-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet",
                $"\"{typeof(Play).Assembly.Location}\" {method.DeclaringType.FullName}.{method.Name} {frames} {arguments}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            start.Environment["USERPROFILE"] = data;
            try
            {
                using Process game = Process.Start(start);
                Task<string> errors = game.StandardError.ReadToEndAsync();
                string output = game.StandardOutput.ReadToEnd();
                game.WaitForExit();
                string[] lines = output.Split('\n');
                Assert.True(game.ExitCode == 0, string.Join("\n", lines.TakeLast(60)) + errors.Result);
                return lines;
            }
            finally
            {
                if (temporary && Directory.Exists(data))
                {
                    Directory.Delete(data, true);
                }
            }
        }

        /// <summary>A step that waits the given number of frames.</summary>
        public static Func<bool> Frames(int count)
        {
            int left = count;
            return () => --left < 0;
        }

        /// <summary>
        /// A menu job's first step: the player once chose never to be offered a start from their location, so the offer,
        /// which comes when the location look-up answers, doesn't cover the menu in the middle of the job.
        /// </summary>
        public static void NeverOfferLocation()
        {
            PlayerPrefs.SetInt(UI.PlayFromCurrentLocation.BlockLocationPermissionKey, 1);
        }

        /// <summary>The game on the tile has started.</summary>
        public static bool Started()
        {
            return ZenjectExtensions.Installers.GameInitializer.IsGameStarted;
        }

        /// <summary>A field or property of the object, its own or inherited, public or not.</summary>
        public static object Get(object target, string member)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(member, Members);
                if (field != null)
                {
                    return field.GetValue(target);
                }
                PropertyInfo property = type.GetProperty(member, Members);
                if (property != null)
                {
                    return property.GetValue(target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>Calls the object's method of that name and number of arguments, public or not, as its button or key would.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo found = type.GetMethods(Members).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (found != null)
                {
                    try
                    {
                        return found.Invoke(target, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        /// <summary>The job's process: job name, frame cap, then the game's own arguments.</summary>
        public static int Main(string[] args)
        {
            int split = args[0].LastIndexOf('.');
            MethodInfo method = typeof(Play).Assembly.GetType(args[0].Substring(0, split))
                .GetMethod(args[0].Substring(split + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            int cap = int.Parse(args[1]);
            bool quit = false;
            Application.quitting += () => quit = true;

            Host.Scenes.Register();
            Host.Scenes.RunProjectContext();
            Host.Program.Open();

            IEnumerator<Func<bool>> steps = ((IEnumerable<Func<bool>>)method.Invoke(null, null)).GetEnumerator();
            bool done = false;
            int step = 0;
            int frame = 0;
            try
            {
                for (; !done && !quit && frame < cap; frame++)
                {
                    PlayerLoopRunner.RunInLoop(() =>
                    {
                        while (!done && (steps.Current == null || steps.Current()))
                        {
                            done = !steps.MoveNext();
                            step++;
                        }
                    });
                    PlayerLoopRunner.RunFrame(FrameTime);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Job failed at frame " + frame + ": " + e);
                return 1;
            }
            if (!done)
            {
                Console.WriteLine("Job still waiting at frame " + frame + " on its step " + step + (quit ? ", the game quit" : ""));
                return 2;
            }
            Application.Quit();
            Host.Scenes.Guard(PlayerLoopRunner.DestroyAll);
            return 0;
        }
    }
}
