using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// Where cached downloads are kept: folders under the persistent data path, a file name
    /// prefix and an extension.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Cache", fileName = "CacheConfig")]
    public class CacheConfig : Config
    {
        public List<string> Directories = new List<string> { "Cache" };
        public string Prefix = string.Empty;
        public string Extension = "json";
        public bool Enabled = true;
    }
}
