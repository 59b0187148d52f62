/*
 * Collects registered map-server users, skipping nulls and repeats. Dispose sums their request
 * count, cache hits and elapsed time into a single "MAP_DOWNLOAD" event. Dispose is also reached
 * from the scene-change handler whenever the new scene is not the game scene. It unsubscribes and
 * clears the list before sending, so a second Dispose sends nothing.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Settings;
using ZenjectExtensions.Installers;

namespace Analytics
{
    /// <summary>
    /// Gathers the load records of every map-server user of the game and reports their totals
    /// (requests, cache hits, time) once, when the game scene is left or the container is disposed.
    /// </summary>
    [UsedImplicitly]
    public class DownloadAnalyticsSender : IDisposable
    {
        private readonly List<IServerUser> _users = new List<IServerUser>();

        public DownloadAnalyticsSender()
        {
            // The static event keeps this instance reachable until Dispose removes the handler.
            ScenesManager.SceneChanged += OnSceneChanged;
        }

        public void RegisterServerUser(IServerUser user)
        {
            if (user != null && !_users.Contains(user))
            {
                _users.Add(user);
            }
        }

        public void Dispose()
        {
            ScenesManager.SceneChanged -= OnSceneChanged;
            int requests = 0;
            int fromCache = 0;
            TimeSpan elapsed = TimeSpan.Zero;
            foreach (IServerUser user in _users)
            {
                ServerUserData data = user.ServerUserData;
                if (data == null)
                {
                    // Users without data count for nothing.
                    continue;
                }

                requests += data.RequestsCount;
                fromCache += data.FromCacheCount;
                // Elapsed times are summed per user. Two users at 2 s and 3 s report 5 seconds
                // even if their loads overlapped.
                elapsed += data.Elapsed;
            }

            _users.Clear();
            // A total of zero requests, or no analytics handler, sends nothing, and the records
            // are already gone.
            if (requests == 0 || AnalyticsHandler.Instance == null)
            {
                return;
            }

            AnalyticsHandler.Instance.Send("MAP_DOWNLOAD", new Dictionary<string, object>
            {
                { "requests", requests },
                { "from_cache", fromCache },
                { "seconds", elapsed.TotalSeconds }
            });
        }

        private void OnSceneChanged(string sceneName)
        {
            if (sceneName != ScenesManager.GameScene)
            {
                Dispose();
            }
        }
    }
}
