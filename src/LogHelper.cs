/*
 * Builds the paths of the current and previous player log under the user's AppData LocalLow
 * folder, using the application's company and product names.
 */
using System;
using UnityEngine;

public class LogHelper
{
    public const string LogFileName = "Player";
    public const string PrevLogFileName = "Player-prev";

    // Returns windows dependency path to log's folder
    public static string GetLogPath()
    {
        return GetLogPathByFileName(LogFileName);
    }


    public static string GetPrevLogPath()
    {
        return GetLogPathByFileName(PrevLogFileName);
    }

    // Depends on windows
    private static string GetLogPathByFileName(string logFileName)
    {
        var companyName = Application.companyName;
        var productName = Application.productName;
        var path = "%USERPROFILE%/AppData/LocalLow/" + companyName + "/" + productName + "/" + logFileName + ".log";
        // An environment variable that is not set stays as literal text in the result.
        var bashPath = Environment.ExpandEnvironmentVariables(path);
        return bashPath;
    }
}
