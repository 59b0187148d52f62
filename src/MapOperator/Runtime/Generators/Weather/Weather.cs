using System;
using System.Collections.Generic;

namespace MapOperator.Runtime.Generators.Weather
{
    /// <summary>
    /// A year of daily weather for the map location, day 0 being January 1st.
    /// </summary>
    [Serializable]
    public class Weather
    {
        public List<DailyWeather> Days = new List<DailyWeather>();

        /// <summary>
        /// The weather of the date's day of the year; an empty day when there is no data.
        /// </summary>
        public DailyWeather GetWeatherForDay(DateTime date)
        {
            if (Days == null || Days.Count == 0)
            {
                return new DailyWeather();
            }

            return Days[(date.DayOfYear - 1) % Days.Count];
        }
    }
}
