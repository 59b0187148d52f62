// Stand-in for Steamworks.NET's SteamUserStats: the local user's achievements and stats, held in memory; storing sends nothing.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achieved = new HashSet<string>();
        private static readonly Dictionary<string, int> _intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> _floatStats = new Dictionary<string, float>();

        /// <summary>
        /// Any name counts as a defined achievement here, so this and the achievement setters
        /// always return true; Steam returns false for names the app does not define.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = _achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            _achieved.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            _achieved.Remove(pchName);
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            return _intStats.TryGetValue(pchName, out pData);
        }

        public static bool GetStat(string pchName, out float pData)
        {
            return _floatStats.TryGetValue(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            _intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            _floatStats[pchName] = fData;
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}
