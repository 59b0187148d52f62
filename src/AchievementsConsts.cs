/*
 * String keys for achievements and statistics, grouped into two nested structs of constants.
 * AchievementsID also exposes AchievementIDs, a sequence of all its achievement keys for code that
 * must visit each one.
 */
using System.Collections.Generic;

public struct AchievementsConsts
{
    public readonly struct AchievementsID
    {
        /// <summary>
        /// Constant names and their string values do not always match, for example ACH_KILL_1000
        /// holds "achiv_kill", so any stored key is the value, not the name.
        /// </summary>
        public const string ACH_KILL_1000 = "achiv_kill";
        public const string ACH_CAR = "achiv_car";
        public const string ACH_MELEE = "achiv_melee";
        public const string ACH_LEGEND = "achiv_legend";
        public const string ACH_NOFARM = "achiv_nofarm";
        public const string ACH_ECO = "achiv_eco";
        public const string ACH_DENY = "achiv_deny";
        public const string ACH_ACCEPT = "achiv_accept";
        public const string ACH_DAYS = "achiv_days";
        public const string ACH_DAYS_VERYHARD = "achiv_days_veryHard";
        public const string ACH_ANTENNA = "achiv_antenna";
        public const string ACH_PREPPER = "achiv_prepper";
        public const string ACH_EVERY_BUILDING = "achiv_build";
        public const string ACH_EVERY_VEHICLE = "achiv_veh";
        public const string ACH_EVERY_WEAPON = "achiv_gears_master";
        public const string ACH_GATHER_SURVIVORS = "achiv_1000survivors";
        public const string ACH_SURVIVE_RECOMMENDED = "achiv_recomm";
        public const string ACH_MILITARY = "achiv_military";
        public const string ACH_RAIDERS = "achiv_raiders";

        /// <summary>
        /// Holds all 19 constants above, with ACH_DAYS_VERYHARD moved to the end. A new constant
        /// must also be added here or enumeration will skip it.
        /// </summary>
        public static readonly IEnumerable<string> AchievementIDs = new string[]
        {
            ACH_KILL_1000,
            ACH_CAR,
            ACH_MELEE,
            ACH_LEGEND,
            ACH_NOFARM,
            ACH_ECO,
            ACH_DENY,
            ACH_ACCEPT,
            ACH_DAYS,
            ACH_ANTENNA,
            ACH_PREPPER,
            ACH_EVERY_BUILDING,
            ACH_EVERY_VEHICLE,
            ACH_EVERY_WEAPON,
            ACH_GATHER_SURVIVORS,
            ACH_SURVIVE_RECOMMENDED,
            ACH_MILITARY,
            ACH_RAIDERS,
            ACH_DAYS_VERYHARD
        };
    }

    public struct StatsID
    {
        public const string ACH_STAT_KILL_1000 = "achiv_stat_kill";
        public const string ACH_STAT_CAR = "achiv_stat_car";
        public const string ACH_STAT_MELEE = "achiv_stat_melee";
        public const string ACH_STAT_DENY_IMMIGRANTS = "achiv_stat_deny_immigrants";
        public const string ACH_STAT_ACCEPT_IMMIGRANTS = "achiv_stat_accept_immigrants";
        public const string ACH_STAT_DAYS_VERYHARD = "achiv_stat_days_veryHard";
        public const string ACH_STAT_RECOMMENDED_MAP = "achiv_stat_maps_recommended";
        /// <summary>
        /// Unlike the other stat keys, this one ends in an underscore, so it reads as the start of
        /// a key rather than a complete one.
        /// </summary>
        public const string ACH_STAT_RECOMMENDED_MAP_PREFIX = "achiv_stat_recommended_";
    }
}
