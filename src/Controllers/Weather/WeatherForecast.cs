/*
 * Asset holding a list of weather entries, each pairing a daytime and a nighttime WeatherState; it
 * can be created from the Unity asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Controllers.Weather
{
    [CreateAssetMenu(menuName = "ScriptableObject/WeatherForecast", fileName = "WeatherForecast")]
    public class WeatherForecast : ScriptableObject
    {
        public List<WeatherDay> dailyWeather = new();

        [Serializable]
        public class WeatherDay
        {
            public WeatherState day;
            public WeatherState night;
        }
    }
}
