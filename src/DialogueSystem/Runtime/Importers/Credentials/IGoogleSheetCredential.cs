namespace DialogueSystem.Runtime.Importers.Credentials
{
    /// <summary>
    /// The OAuth client and refresh token used to read the sheets.
    /// </summary>
    public interface IGoogleSheetCredential
    {
        string GetClientId();

        string GetClientSecret();

        string GetRefreshToken();
    }
}
