using UnityEngine;

/// <summary>
/// The game's log: messages with an optional prefix, filtered by LoggingLevel. Heavy messages are
/// printed only at the Heavy level; Editor messages only when EditorLogs is on, EditorOrDevBuild
/// messages when EditorLogs or DevBuildLogs is on.
/// </summary>
public static class LogPrinter
{
    public static LoggingLevel LoggingLevel = LoggingLevel.Normal;

    public static bool EditorLogs;

    public static bool DevBuildLogs;

    public static void PrintLog(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, true, message, prefix, context, heavy);
    }

    public static void PrintLogWarning(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Warnings, true, message, prefix, context, heavy);
    }

    public static void PrintLogError(this object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, true, message, prefix, context, heavy);
    }

    public static void PrintLogEditor(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, EditorLogs, message, prefix, context, heavy);
    }

    public static void PrintLogWarningEditor(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Warnings, EditorLogs, message, prefix, context, heavy);
    }

    public static void PrintLogErrorEditor(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, EditorLogs, message, prefix, context, heavy);
    }

    public static void PrintLogEditorOrDevBuild(this object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, EditorLogs || DevBuildLogs, message, prefix, context, heavy);
    }

    public static void PrintLogErrorEditorOrDevBuild(object message, string prefix = null, Object context = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, EditorLogs || DevBuildLogs, message, prefix, context, heavy);
    }

    private static void Print(LoggingLevel level, bool enabled, object message, string prefix, Object context, bool heavy)
    {
        if (!enabled || LoggingLevel < level || (heavy && LoggingLevel < LoggingLevel.Heavy))
        {
            return;
        }

        string text = prefix + message;
        switch (level)
        {
            case LoggingLevel.Errors:
                Debug.LogError(text, context);
                break;
            case LoggingLevel.Warnings:
                Debug.LogWarning(text, context);
                break;
            default:
                Debug.Log(text, context);
                break;
        }
    }
}
