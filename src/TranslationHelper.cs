using Language;

/// <summary>
/// Translated texts the code shows, read from the language tables by key.
/// </summary>
public static class TranslationHelper
{
    public static string NotAvailableInVS => GetTranslation("Code.popup_not_available_vs");
    public static string ErrorText => GetTranslation("Code.popup_save_error");
    public static string OkMsgText => GetTranslation("Code.bug_report_ok");

    public static string GetTranslation(string key)
    {
        return LEManager.Get(key);
    }
}
