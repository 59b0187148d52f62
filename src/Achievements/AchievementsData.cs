/*
 * Holds achievement progress as serializable fields: six per-save progress tables and four lists
 * of names. The copying constructor rebuilds every field through SavesProgress's own copy or
 * through Copy, so data read from a file with missing or null fields comes out with all ten fields
 * non-null, and it shares no list with its source.
 */
using System;
using System.Collections.Generic;

namespace Achievements
{
    /// <summary>
    /// Achievement progress kept on disk between games: per-save day and count progress, and the
    /// names gathered so far.
    /// </summary>
    [Serializable]
    public class AchievementsData
    {
        public SavesProgress DaysProgress = new SavesProgress();
        public SavesProgress OneSurvivorProgress = new SavesProgress();
        public SavesProgress FarmProgress = new SavesProgress();
        public SavesProgress EcoProgress = new SavesProgress();
        public SavesProgress SurvivorsProgress = new SavesProgress();
        public SavesProgress SurvivedMapsProgress = new SavesProgress();
        public List<string> SurvivedMaps = new List<string>();
        public List<string> ConstructedBuildings = new List<string>();
        public List<string> OperatedVehicles = new List<string>();
        public List<string> OwnedWeapons = new List<string>();

        /// <summary>
        /// Leaves every field at its initializer: empty tables and empty lists.
        /// </summary>
        public AchievementsData()
        {
        }

        /// <summary>
        /// Copies loaded data, filling in whatever the file lacked.
        /// </summary>
        public AchievementsData(AchievementsData data)
        {
            // Entries go through AddProgress. A save name listed twice keeps its last value, and
            // null entries are dropped.
            DaysProgress = new SavesProgress(data.DaysProgress);
            OneSurvivorProgress = new SavesProgress(data.OneSurvivorProgress);
            FarmProgress = new SavesProgress(data.FarmProgress);
            EcoProgress = new SavesProgress(data.EcoProgress);
            SurvivorsProgress = new SavesProgress(data.SurvivorsProgress);
            SurvivedMapsProgress = new SavesProgress(data.SurvivedMapsProgress);
            SurvivedMaps = Copy(data.SurvivedMaps);
            ConstructedBuildings = Copy(data.ConstructedBuildings);
            OperatedVehicles = Copy(data.OperatedVehicles);
            OwnedWeapons = Copy(data.OwnedWeapons);
        }

        private static List<string> Copy(List<string> list)
        {
            // A null list becomes an empty one. Otherwise the copy is new, so changing it leaves
            // the loaded object as it was.
            return list != null ? new List<string>(list) : new List<string>();
        }
    }
}
