/*
 * Global gameplay settings for day length, starting hour, sunrise and sunset timing, consumption
 * hour and starting population. Most fields are public with defaults; the three averaging values
 * are private and exposed read-only.
 */
using JutsuGamesConfig.Runtime;
using MapEssentials.From112.WebServices;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/GameConfig", fileName = "GameConfig", order = 0)]
    public class GameConfig : Config
    {
        public int dayLengthInSeconds = 600;
        public float initialHour = 06f;
        public int daysPerYear;
        public float sunriseHourOffset = 2.5f;
        public float earliestSunriseHour = 3f;
        public float latestSunsetHour = 21f;
        public float SunriseAveragingHour => sunriseAveragingHour;
        public float SunsetAveragingHour => sunsetAveragingHour;
        public float AveragingDivider => averagingDivider;

        /// <summary>
        /// Private backing values with defaults 6, 18 and 2, read through the properties above.
        /// </summary>
        [SerializeField] private float sunriseAveragingHour = 6f;
        [SerializeField] private float sunsetAveragingHour = 18f;
        [SerializeField] private float averagingDivider = 2f;

        public float hourOfConsuming;
        public int yearsAfterApocalypse = 5;
        public int workersInitialValue = 50;
        public int childrenInitialValue = 4;
        public ConfigurationData defaultConfigurationData = new ConfigurationData();

        /// <summary>
        /// The inspector limits this value to between 0 and 1; its default is half.
        /// </summary>
        [Range(0, 1)]
        public float StockroomCapacityDropOnDestroy = .5f;
    }
}
