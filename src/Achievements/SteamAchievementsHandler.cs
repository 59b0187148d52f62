/*
 * Implements the achievements handler over Steamworks.NET's SteamUserStats. Reads return the
 * client's cached achievement and stat values, and every write is followed by StoreStats so the
 * change is sent to Steam. Only SetAchievementCompleted checks SteamManager.Initialized.
 */
using UnityEngine;
using Steamworks;

namespace Achievements
{
    public class SteamAchievementsHandler : IAchievementsHandler
    {
        public string UserId
        {
            get
            {
                var id = SteamUser.GetSteamID();
                // The 64-bit Steam ID as a decimal string.
                return id.m_SteamID.ToString();
            }
        }

        public bool IsAchievementCompleted(string achId)
        {
            // The call's success result is ignored, so a failed read reports the achievement as
            // not completed.
            SteamUserStats.GetAchievement(achId, out bool completed);
            return completed;
        }

        public void SetAchievementCompleted(string achId)
        {
            if (!SteamManager.Initialized)
            {
                Debug.LogWarning("AchievementsManager - SteamManager not initialized!");
                return;
            }

            SteamUserStats.SetAchievement(achId);
            StoreStats();
        }

        public void SetStatInt(string statId, int statValue)
        {
            SteamUserStats.SetStat(statId, statValue);
            StoreStats();
        }

        public int GetStatInt(string statId)
        {
            // A failed read, such as an unknown stat id, returns 0.
            if (!SteamUserStats.GetStat(statId, out int value))
            {
                return 0;
            }

            return value;
        }

        public void SetStatFloat(string statId, float statValue)
        {
            SteamUserStats.SetStat(statId, statValue);
            StoreStats();
        }

        public float GetStatFloat(string statId)
        {
            if (!SteamUserStats.GetStat(statId, out float value))
            {
                // A failed read returns 0.
                return 0;
            }

            return value;
        }

        private void StoreStats()
        {
            // Sends changed stats and achievements to Steam.
            SteamUserStats.StoreStats();
        }

        public void ResetAchievement(string achId)
        {
            SteamUserStats.ClearAchievement(achId);
            StoreStats();
        }
    }
}
