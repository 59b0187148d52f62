/*
 * Returns the free space of the first drive whose root name prefixes the path's local form, or -1
 * when no drive matches.
 */
using System;
using System.IO;

public class DriveInfoHelper
{
    public static long GetAvailableSpaceByPath(string path)
    {
        var uriPath = new Uri(path).LocalPath;

        foreach (var drive in DriveInfo.GetDrives())
        {
            if (uriPath.StartsWith(drive.Name))
            {
                return drive.AvailableFreeSpace;
            }
        }

        return -1;
    }
}
