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

        public static T GetConfig<T>() where T : Config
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

        /// <summary>
        /// Every distinct config instance known so far, registered or created.
        /// </summary>
        public static IEnumerable<Config> GetConfigs()
        {
            var seen = new HashSet<Config>();
            foreach (Config config in new List<Config>(s_configs.Values))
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

            s_configs[config.GetType()] = config;
        }

        public static void Clear()
        {
            s_configs.Clear();
        }
    }
}
