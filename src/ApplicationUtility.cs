/*
 * Handles quitting the game, tracks whether the last session ended through a normal quit, and
 * clears persisted data. Init runs automatically on load, but only in built players. There it
 * hooks OnQuit to the quitting event and deletes navigation data whenever the running version
 * differs from the one stored. OnQuit and ResetAppClosingState write the close-state flag that
 * IsAppWasClosedCorrectly reads back.
 */
using Utilities.Extensions;
using System.IO;
using ZenjectExtensions.Installers;
using UnityEngine;

public static class ApplicationUtility
{
    private const string AppCloseStateKey = "AppClosedCorrectly";
    private const string LastPlayedBuildIdKey = "LastPlayedBuildId";
    public static bool IsQuitting;
    public static bool IsEditor => Application.isEditor;

    /// <summary>
    /// Sets the scene-switching flag, then awaits the unload of the active scene. If the unload
    /// throws, the error is logged and the application quits anyway.
    /// </summary>
    public static async void QuitGame()
    {
        ScenesManager.IsSceneSwitching = true;
        try
        {
            await ScenesManager.UnloadActiveScene();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        
        Application.Quit();
        
    }

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        // In the editor nothing is registered, so the quit flag and the version check only run in
        // built players.
        if (!IsEditor)
        {
            Application.quitting += OnQuit;

            // When the stored build id differs from the running version, the new version is saved
            // first, so the cleanup runs once per version change.
            if (Application.version != PlayerPrefs.GetString(LastPlayedBuildIdKey))
            {
                PlayerPrefs.SetString(LastPlayedBuildIdKey, Application.version);
                ClearNavigationData();

            }
        }
    }

    /// <summary>
    /// Deletes, recursively, only those top-level folders of the persistent data path that are
    /// named exactly NavigationData; other folders and files are left as they are.
    /// </summary>
    public static void ClearNavigationData()
    {
        if (Directory.Exists(Application.persistentDataPath))
        {
            var directoryInfo = new DirectoryInfo(Application.persistentDataPath);
            if (!directoryInfo.Exists)
                return;

            var directories = directoryInfo.GetDirectories();
            foreach (var directory in directories)
            {
                if (directory.Name == "NavigationData")
                {
                    directory.Delete(true);
                }
            }
        }
    }

    /// <summary>
    /// Deletes every subfolder of the persistent data path and every file except those whose name
    /// without extension is Player or Player-prev.
    /// </summary>
    static void ClearLocalLow()
    {
        var directoryInfo = new DirectoryInfo(Application.persistentDataPath);
        if (!directoryInfo.Exists)
            return;

        var directories = directoryInfo.GetDirectories();
        foreach (var directory in directories)
        {
            directory.Delete(true);
        }

        var files = directoryInfo.GetFiles();
        foreach (var file in files)
        {
            var filePath = file.FullName;
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName != "Player" && fileName != "Player-prev")
            {
                file.Delete();
            }
        }
    }

    /// <summary>
    /// Marks the close as correct; ResetAppClosingState sets the flag to false, so a session that
    /// resets it and never reaches OnQuit leaves it false.
    /// </summary>
    static void OnQuit()
    {
        IsQuitting = true;
        PlayerPrefsExtension.SetBool(AppCloseStateKey, true);
        LogPrinter.PrintLog("Quit the game");
    }

    public static void ResetAppClosingState()
    {
        PlayerPrefsExtension.SetBool(AppCloseStateKey, false);
    }
    public static bool IsAppWasClosedCorrectly => PlayerPrefsExtension.GetBoolAndCheckIfExists(AppCloseStateKey, true);
}
