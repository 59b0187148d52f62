using System;
using System.Collections.Generic;
using Controllers.Weather;
using Gameplay.Weather.UI;
using TMPro;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class WeatherPanelTests
    {
        [Fact]
        public void WeatherButtonOpensThePanelWithTodaysForecast() => Play.Run(OpenWeatherPanel);

        private static IEnumerable<Func<bool>> OpenWeatherPanel()
        {
            yield return Play.Started;
            var canvas = Object.FindObjectOfType<ResearchLawsCanvas>();
            Play.Call(Play.Get(canvas, "weatherBtn"), "OnPointerClickHandler", new PointerEventData(null));

            var panel = (WeatherPanel)Play.Get(Object.FindObjectOfType<WeatherPanelCanvas>(), "_weatherPanel");
            var today = ((WeatherMonth[])Play.Get(panel, "_monthList"))[0];
            float temperature = Object.FindObjectOfType<WeatherController>().Forecast[0].temperature;
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(NumbersContainer.GetTruncateFloatAsString(temperature), ((TextMeshProUGUI)Play.Get(today, "_dayTemperatureText")).text);
        }
    }
}
