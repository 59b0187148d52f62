/*
 * Picks a quality level once per install from the processor count and rounded memory sizes. Run
 * returns -1 while a PlayerPrefs flag is set, compares the hardware against serialized per-level
 * thresholds starting from the last entry, and then sets the flag. Later calls skip the check.
 */
using UnityEngine;

[System.Serializable]
public struct AutoQualityLvlSetter
{
    /// <summary>
    /// Minimum hardware for one level; QualityLvl is the value Run returns when this entry matches.
    /// </summary>
    [System.Serializable]
    private struct QualityLevelSetting
    {
        [SerializeField] private int qualityLvl;
        [SerializeField] private int processorCount;
        [SerializeField] private int systemMemorySizeMb;
        [SerializeField] private int graphicsMemorySizeMb;

        public int QualityLvl => qualityLvl;
        public int ProcessorCount => processorCount;
        public int SystemMemorySizeMb => systemMemorySizeMb;
        public int GraphicsMemorySizeMb => graphicsMemorySizeMb;
    }

    [Header("Quality Levels (from lowest to highest)")]
    [Tooltip("Default:\n0 - Very Low\n1 - Low\n2 - Medium\n3 - High\n4 - Very High\n5 - Ultra")]
    [SerializeField] private QualityLevelSetting[] qualityLevelsSettings;

    public int Run()
    {
        // A nonzero flag means a level was already chosen, and -1 tells the caller to keep the
        // current setting.
        if (PlayerPrefs.GetInt("AutoSetQualityOnInit", 0) != 0)
            return -1;

        var processorCount = SystemInfo.processorCount;
        // Rounds to the nearest thousand MB, so 7985 gives 8000. Math.Round sends midpoints to
        // even, so 2500 gives 2000. Graphics memory is rounded to hundreds the same way.
        var systemMemory = System.Math.Round(SystemInfo.systemMemorySize / 1000d) * 1000d;
        var graphicsMemory = System.Math.Round(SystemInfo.graphicsMemorySize / 100d) * 100d;
        Debug.Log(string.Format("ProcessorCount: {0} SystemMemorySize: {1} GraphicsMemorySize: {2}", processorCount,
            systemMemory, graphicsMemory));

        // Stays 0 when no entry matches or the array is empty.
        var qualityLvlToReturn = 0;
        // Entries run lowest to highest, so scanning from the end makes the highest qualifying
        // level win.
        for (var qualityLvlIndex = qualityLevelsSettings.Length - 1; qualityLvlIndex >= 0; qualityLvlIndex--)
        {
            var matchValues = 0;
            var checkedLvl = qualityLevelsSettings[qualityLvlIndex];
            if (processorCount >= checkedLvl.ProcessorCount)
                matchValues++;
            if (systemMemory >= checkedLvl.SystemMemorySizeMb)
                matchValues++;
            if (graphicsMemory >= checkedLvl.GraphicsMemorySizeMb)
                matchValues++;
            // Two of the three checks are enough. With 4 cores against 4, 8000 MB against 8000 and
            // 2000 MB graphics against 3000, two checks pass and the entry matches.
            if (matchValues > 1)
            {
                qualityLvlToReturn = checkedLvl.QualityLvl;
                break;
            }
        }

        // The flag is set even when nothing matched, so detection runs only once.
        PlayerPrefs.SetInt("AutoSetQualityOnInit", 1);

        Debug.Log(string.Format("Auto Quality Lvl Changed to: {0}", qualityLvlToReturn));

        return qualityLvlToReturn;
    }
}
