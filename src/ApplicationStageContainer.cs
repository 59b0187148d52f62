/*
 * Builds, on first access, a dictionary from each AppStage value to its enum name. The dictionary
 * is then cached in a static field and returned on every later call.
 */
using System;
using System.Collections.Generic;

public static class ApplicationStageContainer
{
    private static Dictionary<AppStage, string> _stageNames;

    public static Dictionary<AppStage, string> StageNames
    {
        get
        {
            if (_stageNames != null) return _stageNames;
            var enumNames = Enum.GetNames(typeof(AppStage));
            _stageNames = new Dictionary<AppStage, string>(enumNames.Length);
            for (int i = 0; i < enumNames.Length; i++)
            {
                // The cast pairs index i with the i-th name, so the map is right only when the
                // AppStage values run 0, 1, 2… in declaration order.
                _stageNames.Add((AppStage)i, enumNames[i]);
            }

            return _stageNames;
        }
    }
}
