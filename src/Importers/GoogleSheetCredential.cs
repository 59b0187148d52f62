/*
 * Implements IGoogleSheetCredential by returning the client ID, client secret and refresh token
 * for Google Sheets access.
 */
using DialogueSystem.Runtime.Importers.Credentials;
namespace Importers
{
	public class GoogleSheetCredential : IGoogleSheetCredential
	{

		public string GetClientId()
		{
			return string.Empty;
		}

		public string GetClientSecret()
		{
			return string.Empty;
		}

		public string GetRefreshToken()
		{
			return string.Empty;
		}
	}
}
