using System.Globalization;
using Language;

/// <summary>
/// Picks the language to start with: the system's language when a file exists for it (full
/// culture name first, then its two-letter code), English otherwise.
/// </summary>
public static class LanguageGetter
{
    public static string GetDefaultLanguage()
    {
        var available = LEManager.GetAllLanguageFileNames();
        string culture = CultureInfo.CurrentUICulture.Name;
        if (!string.IsNullOrEmpty(culture) && available.Contains(culture))
        {
            return culture;
        }

        string code = LEManager.GetSysLang();
        if (available.Contains(code))
        {
            return code;
        }

        string match = available.Find(name => name.StartsWith(code + "-"));
        return match ?? LEManager.DefaultLanguage;
    }
}
