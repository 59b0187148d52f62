/*
 * Sets values directly on a WeatherState and checks how temperature, clouds, mega storms and the
 * full moon decide rain, snow and super moon.
 */
using Controllers.Weather;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class WeatherTests
    {
        [Fact]
        public void PrecipitationFallsAsRainOrSnowByTemperatureAndStormsNeedHeavyClouds()
        {
            var weather = new WeatherState { clouds = 60f, precipitation = 3f, temperature = 0f };
            Assert.True(weather.IsSnowing());
            // At temperature 0, precipitation counts as snow; 0.5 already gives rain.
            Assert.False(weather.IsRaining());

            weather.temperature = 0.5f;
            Assert.True(weather.IsRaining());
            Assert.False(weather.IsMegaStorm());

            weather.temperature = -5f;
            weather.ChangeToMegaStorm();
            Assert.True(weather.IsMegaStorm());
            weather.DeleteMegaStorm();
            Assert.False(weather.IsMegaStorm());
            // Rain is expected once the storm is removed, even though the temperature was set to
            // -5 before it.
            Assert.True(weather.IsRaining());

            weather.isFullMoon = true;
            // A full moon alone is not enough while clouds are at 60. Clearing the clouds makes it
            // a super moon and stops the rain.
            Assert.False(weather.IsSuperMoon());
            weather.ChangeToNoClouds();
            Assert.True(weather.IsSuperMoon());
            Assert.False(weather.IsRaining());
        }
    }
}
