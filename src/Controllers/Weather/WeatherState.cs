/*
 * Weather values edited in the inspector within their slider ranges. Queries classify them against
 * WeatherConfig thresholds, and mutators push the values across those thresholds. Clouds are
 * stored as 0 to 100 but compared as a fraction, so every test divides by 100. The config is
 * fetched on first use and then cached.
 */
using System;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Controllers.Weather
{
    [Serializable]
    public class WeatherState : IEquatable<WeatherState>
    {
        [Header("Clouds coverage:")] [Range(0, 100)]
        public float clouds;

        [Header("Precipitation in mm/h: ")] [Range(0f, 12f)]
        public float precipitation;

        [Range(-30f, 40f)] public float temperature = 10f;

        [Header("Wind direction where north is 0:")] [Range(0f, 360f)]
        public float windDirection;

        [Header("Wind speed in m/s: ")] [Range(0f, 20f)]
        public float windStrength;

        [Header("Moon phase: ")] public bool isFullMoon;

        private WeatherConfig _weatherConfig;

        private WeatherConfig WeatherConfig =>
            _weatherConfig ? _weatherConfig : _weatherConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<WeatherConfig>();

        public float WindStrength => windStrength;

        /// <summary>
        /// Rain and snow differ only in temperature: above 0 it rains, 0 or below it snows. Both
        /// need precipitation above the minimum and a cloud fraction above the clear-sky threshold.
        /// </summary>
        public bool IsRaining()
        {
            return precipitation > WeatherConfig.minPrecipitation && temperature > 0 &&
                   clouds / 100f > WeatherConfig.clearSkyCoverageThreshold;
        }

        public bool IsSnowing()
        {
            return precipitation > WeatherConfig.minPrecipitation && temperature <= 0 &&
                   clouds / 100f > WeatherConfig.clearSkyCoverageThreshold;
        }

        /// <summary>
        /// Strictly below the threshold, so at exactly the threshold neither this nor rain or snow
        /// applies.
        /// </summary>
        public bool IsSuperMoon()
        {
            return isFullMoon && clouds / 100f < WeatherConfig.clearSkyCoverageThreshold;
        }

        public bool IsMegaStorm()
        {
            return clouds / 100f >= WeatherConfig.heavyCloudsThreshold && temperature > 0 &&
                   precipitation > WeatherConfig.rainThreshold4Lightning;
        }

        /// <summary>
        /// Sets values that satisfy IsMegaStorm: full clouds, precipitation 1 above the lightning
        /// threshold, and temperature raised to 1 if it was at or below freezing.
        /// </summary>
        public void ChangeToMegaStorm()
        {
            clouds = 100;
            precipitation = WeatherConfig.rainThreshold4Lightning + 1f;

            if (temperature <= 0)
            {
                temperature = 1;
            }
        }

        public void ChangeToNoClouds()
        {
            clouds = 0;
            precipitation = 0;
        }

        public void DeleteMegaStorm()
        {
            // Clouds and temperature stay as they are, so the state can still count as raining.
            precipitation = WeatherConfig.rainThreshold4Lightning - 1f;
        }

        public void DeletePrecipitation()
        {
            precipitation = 0;
        }

        public void AddRain()
        {
            // Picks clouds between the threshold and 100, scaling the fraction threshold that
            // IsSuperMoon and IsMegaStorm use to the 0-100 range clouds are stored in.
            clouds = UnityEngine.Random.Range(WeatherConfig.clearSkyCoverageThreshold * 100f, 100f);
            // Float Random.Range includes both ends, so precipitation can land exactly on the
            // lightning threshold, which IsMegaStorm's strict test does not count.
            precipitation = UnityEngine.Random.Range(WeatherConfig.minPrecipitation, WeatherConfig.rainThreshold4Lightning);
        }

        /// <summary>
        /// Exact float comparison of every serialized field; the cached config plays no part.
        /// </summary>
        public bool Equals(WeatherState other)
        {
            return other != null && clouds == other.clouds && precipitation == other.precipitation &&
                   temperature == other.temperature && windDirection == other.windDirection &&
                   windStrength == other.windStrength && isFullMoon == other.isFullMoon;
        }
    }
}
