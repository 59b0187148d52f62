/// <summary>
/// How much LogPrinter prints, each level including the ones before it.
/// </summary>
public enum LoggingLevel
{
    None,
    Errors,
    Warnings,
    Normal,
    Heavy
}
