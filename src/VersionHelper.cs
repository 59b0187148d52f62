/*
 * Holds version format constants and reads the minimum playable version as an integer from a
 * Resources text asset, returning -1 when the asset is missing or its text does not parse.
 */
using System.IO;
using UnityEngine;

public class VersionHelper
{
    public const string DevVersion = "DEV";
    public const string VersionSeparator = " ";
    public const char NumberSeparator = '.';

    //File in Assets/MinPlayableVersion
    public static int MinPlayableVersion
    {
        get
        {
            var minPlayableVersion = -1;
            // The asset is loaded on every read of the property.
            var minPlayableVersionTextAsset = Resources.Load<TextAsset>("MinPlayableVersion");
            if (minPlayableVersionTextAsset == null)
            {
                Debug.LogError($"There is no file with the minimum playable version.\n" +
                               $"Create a text file with it.");
                return minPlayableVersion;
            }

            // Empty text is only logged; it then fails to parse and returns -1.
            if (string.IsNullOrEmpty(minPlayableVersionTextAsset.text))
            {
                Debug.LogError($"Text file with the minimum playable version is null or empty");
            }

            // int.TryParse accepts surrounding whitespace, so a trailing newline in the file still
            // parses.
            if (!int.TryParse(minPlayableVersionTextAsset.text, out var version))
            {
                return minPlayableVersion;
            }

            return version;
        }
    }
}
