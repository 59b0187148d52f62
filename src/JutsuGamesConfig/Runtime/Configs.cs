using System;
using System.Collections.Generic;
using UnityEngine;

namespace JutsuGamesConfig.Runtime
{
    /// <summary>
    /// Finds the config instance of a type: a registered one, or else a default instance created on
    /// first request and kept for later requests.
    /// </summary>
    public static class Configs
    {
        private static readonly Dictionary<Type, Config> s_configs = new Dictionary<Type, Config>();
        private static readonly object s_lock = new object();

        public static T GetConfig<T>() where T : Config
        {
            lock (s_lock)
            {
                if (s_configs.TryGetValue(typeof(T), out Config config) && config != null)
                {
                    return (T) config;
                }

                foreach (Config registered in s_configs.Values)
                {
                    if (registered is T match && registered != null)
                    {
                        s_configs[typeof(T)] = match;
                        return match;
                    }
                }

                T created = ScriptableObject.CreateInstance<T>();
                s_configs[typeof(T)] = created;
                return created;
            }
        }

        /// <summary>
        /// Every distinct config instance known so far, registered or created.
        /// </summary>
        public static IEnumerable<Config> GetConfigs()
        {
            List<Config> configs;
            lock (s_lock)
            {
                configs = new List<Config>(s_configs.Values);
            }

            var seen = new HashSet<Config>();
            foreach (Config config in configs)
            {
                if (config != null && seen.Add(config))
                {
                    yield return config;
                }
            }
        }

        /// <summary>
        /// Makes the instance the one returned for its own type, replacing any earlier one.
        /// </summary>
        public static void Register(Config config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            lock (s_lock)
            {
                s_configs[config.GetType()] = config;
            }
        }

        public static void Clear()
        {
            lock (s_lock)
            {
                s_configs.Clear();
            }
        }
    }
}
