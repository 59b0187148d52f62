using System;

public class VersionValidator
{
    private static readonly string[] VersionSep = { VersionHelper.VersionSeparator };
    
    public static bool Validate(string version)
    {
        if(string.IsNullOrEmpty(version))
        {
            return false;
        }

        // "DEV" passes only inside the editor; built players reject it.
        if (version == VersionHelper.DevVersion)
        {
            // if not in editor mode then version is dev and it's not allowed 
            if(UnityEngine.Application.isEditor)
                return true;
        }
        else
        {
            // just in case check if the version is with the right synax
            // where are 2 values: BundleVersion and CountedBuildNumberRecord
            // version number and the incremental numbers are separated with a spaces
            var verParts = version.Split(VersionSep, StringSplitOptions.None);
            if(verParts.Length > 0)
            {
                // Builds one integer from the dotted parts, each padded to two digits: "1.2.15"
                // gives "010215", or 10215.
                var verNumParts = verParts[0].Split(VersionHelper.NumberSeparator);
                string verStr = string.Empty;

                for (var verNum = 0; verNum < verNumParts.Length; verNum++)
                {
                    // Parts that are not numbers are skipped, not rejected.
                    if(int.TryParse(verNumParts[verNum], out var num))
                    {
                        // add 0 as a prefix if minor version is only 1 digit
                        verStr += string.Format("{0:00}", num);
                    }
                }

                // Too many parts can overflow an int, and the check then fails.
                if (int.TryParse(verStr, out var verInt))
                {
                    // simple check, is version is not less then the allowed for players
                    if(verInt >= VersionHelper.MinPlayableVersion)
                        return true;
                }
            }
        }

        return false;
    }
}
