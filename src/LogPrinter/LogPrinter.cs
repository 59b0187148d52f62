/*
 * Every public print method passes a minimum level and an on switch to Print. Print drops the
 * message when the switch is off, when the static LoggingLevel is below that level, or when the
 * message is heavy and the level is below Heavy. Otherwise it sends the prefix and text to the
 * matching Unity Debug call, together with the optional context object. The three static fields
 * are shared by all callers and take effect on the next call.
 */
using UnityEngine;

/// <summary>
/// The game's log: messages with an optional prefix (the file type), filtered by LoggingLevel. Heavy messages are
/// printed only at the Heavy level; Editor messages only when EditorLogs is on, EditorOrDevBuild
/// messages when EditorLogs or DevBuildLogs is on.
/// </summary>
public static class LogPrinter
{
    public static LoggingLevel LoggingLevel = LoggingLevel.Normal;

    public static bool EditorLogs;

    public static bool DevBuildLogs;

    public static void PrintLog(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, true, text, fileType, obj, heavy);
    }

    public static void PrintLogWarning(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Warnings, true, text, fileType, obj, heavy);
    }

    /// <summary>
    /// This is declared as an extension on object, so any value can be logged as an error with
    /// value.PrintLogError().
    /// </summary>
    public static void PrintLogError(this object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, true, text, fileType, obj, heavy);
    }

    public static void PrintLogEditor(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, EditorLogs, text, fileType, obj, heavy);
    }

    public static void PrintLogWarningEditor(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Warnings, EditorLogs, text, fileType, obj, heavy);
    }

    public static void PrintLogErrorEditor(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, EditorLogs, text, fileType, obj, heavy);
    }

    public static void PrintLogEditorOrDevBuild(this object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Normal, EditorLogs || DevBuildLogs, text, fileType, obj, heavy);
    }

    public static void PrintLogErrorEditorOrDevBuild(object text, string fileType = null, Object obj = null, bool heavy = false)
    {
        Print(LoggingLevel.Errors, EditorLogs || DevBuildLogs, text, fileType, obj, heavy);
    }

    private static void Print(LoggingLevel level, bool enabled, object text, string fileType, Object obj, bool heavy)
    {
        // Levels are compared by their order in the enum. With LoggingLevel set to Warnings,
        // errors and warnings print but Normal messages do not, and None silences everything.
        if (!enabled || LoggingLevel < level || (heavy && LoggingLevel < LoggingLevel.Heavy))
        {
            return;
        }

        // fileType is prepended with no separator, and a null fileType adds nothing.
        string line = fileType + text;
        // The level the message was sent with, not the current setting, picks the Unity call:
        // Errors goes to LogError, Warnings to LogWarning and the rest to Log.
        switch (level)
        {
            case LoggingLevel.Errors:
                Debug.LogError(line, obj);
                break;
            case LoggingLevel.Warnings:
                Debug.LogWarning(line, obj);
                break;
            default:
                Debug.Log(line, obj);
                break;
        }
    }
}
