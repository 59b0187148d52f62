// Stand-in for Steamworks.NET's SteamUserStats: Steam is not available, so every call fails.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool ClearAchievement(string pchName)
        {
            return false;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            return false;
        }

        public static bool SetStat(string pchName, int nData)
        {
            return false;
        }

        public static bool SetStat(string pchName, float fData)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }
}
