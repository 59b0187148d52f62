using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace DialogueSystem.Runtime.Importers.GoogleSheet
{
    /// <summary>
    /// Where the importers reach the sheets service and its token service; empty addresses make
    /// every import fail with a message.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/SheetsServiceConfig", fileName = "SheetsServiceConfig")]
    public class SheetsServiceConfig : Config
    {
        /// <summary>
        /// Base of the spreadsheets API, to which "/{spreadsheet id}" and "/values/{range}" are added.
        /// </summary>
        public string sheetsApiUrl = string.Empty;

        /// <summary>
        /// OAuth token endpoint that turns the refresh token into an access token.
        /// </summary>
        public string tokenUrl = string.Empty;
    }
}
