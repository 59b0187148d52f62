using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// The generator configs of one map setup, found by type.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Generators", fileName = "MapGeneratorConfigs")]
    public class MapGeneratorConfigs : Config
    {
        public List<GeneratorConfig> Configs = new List<GeneratorConfig>();

        /// <summary>
        /// The first config of type T; a new default one is created and kept when none is set.
        /// </summary>
        public T GetConfig<T>() where T : GeneratorConfig
        {
            foreach (var config in Configs)
            {
                if (config is T typed)
                {
                    return typed;
                }
            }

            var created = CreateInstance<T>();
            Configs.Add(created);
            return created;
        }

        public GeneratorConfig GetConfig(System.Type type)
        {
            foreach (var config in Configs)
            {
                if (config != null && type.IsInstanceOfType(config))
                {
                    return config;
                }
            }

            return null;
        }
    }
}
