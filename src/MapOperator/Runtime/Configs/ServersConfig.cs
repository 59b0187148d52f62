using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// The map servers: GenerateServers serve freshly built data (tiles, statistics, search),
    /// StorageServers serve stored data. Both default to this machine.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Servers", fileName = "ServersConfig")]
    public class ServersConfig : Config
    {
        public List<ServerSettings> GenerateServers = new List<ServerSettings> { new ServerSettings() };
        public List<ServerSettings> StorageServers = new List<ServerSettings> { new ServerSettings() };
        public int RepeatCount = 3;
    }
}
