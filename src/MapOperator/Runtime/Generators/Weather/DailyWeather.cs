using System;

namespace MapOperator.Runtime.Generators.Weather
{
    /// <summary>
    /// Hourly weather of one day: 24 values each of cloud cover (0..1), precipitation (mm),
    /// temperature (°C), wind direction (degrees) and wind speed (m/s).
    /// </summary>
    [Serializable]
    public class DailyWeather
    {
        public float[] Clouds = new float[24];
        public float[] Precipitation = new float[24];
        public float[] Temperature = new float[24];
        public float[] WindDir = new float[24];
        public float[] WindSpeed = new float[24];
    }
}
