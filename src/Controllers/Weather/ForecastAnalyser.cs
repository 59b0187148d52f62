/*
 * Counts how many half-day weather states in one forecast year show rain, snow, a mega storm or a
 * super moon, and logs the totals; the counting is done only when the weather config enables debug
 * logs, and the caller passes isFirstYear to restart the year numbering.
 */
using UnityEngine;

namespace Controllers.Weather
{
    /// <summary>
    /// Counts the kinds of weather in each forecast year and logs them when the weather config
    /// asks for debug logs.
    /// </summary>
    public class ForecastAnalyser
    {
        private readonly WeatherConfig _weatherConfig;
        private int _year;

        public ForecastAnalyser(WeatherConfig weatherConfig)
        {
            _weatherConfig = weatherConfig;
        }

        public void AnalyseYear(WeatherState[] days, WeatherState[] nights, bool isFirstYear)
        {
            // The year number moves on before the debug check, so numbering stays right for years
            // that were not logged.
            _year = isFirstYear ? 0 : _year + 1;
            if (!_weatherConfig.enableDebugLogs)
            {
                return;
            }

            int rain = 0, snow = 0, storms = 0, superMoons = 0;
            foreach (var states in new[] { days, nights })
            {
                foreach (WeatherState state in states)
                {
                    rain += state.IsRaining() ? 1 : 0;
                    snow += state.IsSnowing() ? 1 : 0;
                    storms += state.IsMegaStorm() ? 1 : 0;
                    superMoons += state.IsSuperMoon() ? 1 : 0;
                }
            }

            Debug.Log($"Weather forecast, year {_year}: {rain} rainy, {snow} snowy, {storms} storms, {superMoons} super moons in {days.Length + nights.Length} half-days");
        }
    }
}
