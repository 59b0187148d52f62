/*
 * Asset, created from the Configs/Gameplay menu, that holds weather tunables. In the code shown,
 * heavyRainEmmisionThreshold sets where RainController splits rain into light and heavy layers,
 * and cameraHeightPrecipitationCutoff sets the zoom above which the heavy rain is hidden. The
 * thunder values match the parameters that ThundersController.Init takes. The nested
 * WeatherForecastEconomy type holds serialized cost entries.
 */
using UnityEngine;
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;

namespace Controllers.Weather
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/" + nameof(Weather), fileName = nameof(WeatherConfig), order = 0)]
    public class WeatherConfig : Config
    {
        public enum WeatherType
        {
            Disabled,
            Scripted,
            Generated
        }

        public WeatherType weatherGenerationMethod;

        [SerializeField]
        public WeatherImagesContainer weatherImagesContainer;

        public bool enableDebugLogs = false;

        // Moon Sway
        public int startingMoonCyclePhase = 0;

        // Temperature Change
        public float precipitationChangeTimeInGTS = 50;
        public float waterFreezingTimeInGTS = 250;
        public float grassVanishingTimeInGTS = 250;
        public float snowAndPuddlesTimeInGTS = 250;

        // Precipitation
        public float precipitationToEmissionRatio = 133;
        public float snowToRainEmissionRatio = 0.33333f;
        public float rainThreshold4Lightning = 8;
        /// <summary>
        /// Requested rain rates above this go partly to the heavy layer; at twice this value the
        /// light layer reaches zero.
        /// </summary>
        public float heavyRainEmmisionThreshold = 350;
        public float minPrecipitation = 1;

        [Range(0, 1)]
        public float minCloudCoverage = 0.7f;

        [Range(0, 1)]
        public float clearSkyCoverageThreshold = 0.3f;

        [Range(0, 1)]
        public float heavyCloudsThreshold = 0.9f;

        public float cloudsMorphSpeed = 7;

        /// <summary>
        /// Duration of one strike; ThundersController also uses twice this value as the shortest
        /// wait between strikes.
        /// </summary>
        public float thunderTime = 1;

        public float maxThunderWaitTime = 5;

        /// <summary>
        /// Strikes closer than this to the camera reference point use the close sound.
        /// </summary>
        public float thunderDistanceThreshold = 50;

        [Range(0f, 30f)]
        public float maxTemperatureAffectingEfficiency = 20f;

        [SerializeField]
        public List<WeatherForecastEconomy> weatherForecastEconomy;

        public int moonCycleLength = 4;
        public int firstDaysWithoutMegaStorm = 8;
        public int minStormsPerYear = 1;
        public int maxStormsPerYear = 1;
        public int minSunnyDaysPerYear = 3;
        public int maxPrecipitationTimeOfDaysPerYear = 12;
        public int minSupermoonCountPerYear = 2;

        /// <summary>
        /// Compared against the zoom value passed to RainController.UpdatePosition; heavy rain is
        /// disabled above it and enabled again at or below it.
        /// </summary>
        public float cameraHeightPrecipitationCutoff = 600f;

        [System.Serializable]
        public class WeatherForecastEconomy
        {
            /// <summary>
            /// Serialized cost entry: a forecast length with its day and night costs.
            /// </summary>
            public int dayForecast;
            public float dayCost;
            public float nightCost;
        }
    }


}
