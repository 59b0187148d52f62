using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace GameOpsReporter
{
    /// <summary>
    /// The bug report server: reports are posted to serverUrl, with apiToken as bearer token when
    /// set. Without a server address reports are not sent.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/GameOpsReporterConfig", fileName = "GameOpsReporterConfig")]
    public class GameOpsReporterConfig : Config
    {
        public string serverUrl = string.Empty;
        public string apiToken = string.Empty;
    }
}
