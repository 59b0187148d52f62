namespace Language
{
    /// <summary>
    /// Lets a translation key be read as its text in the current language.
    /// </summary>
    public static class TranslationExtensions
    {
        public static string Get(this string key)
        {
            return LEManager.Get(key);
        }
    }
}
