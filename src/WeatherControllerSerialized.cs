/*
 * Captures the weather state for saving. Serialize copies the forecast points, the forecast cost
 * and the developed entry count. It wraps the current weather and every forecast and history entry
 * in a WeatherStateSerialized record, which keeps the clouds, precipitation, temperature, wind and
 * full-moon values. The list order follows the controller's Forecast and History lists.
 */
using System.Collections.Generic;
using Controllers.Weather;
using Newtonsoft.Json;
using Serialization;

public class WeatherControllerSerialized : ISerializedObjectInfo<WeatherController>
{
    /// <summary>
    /// Set during Serialize but never read or written to JSON, since it is private and has no
    /// JsonProperty.
    /// </summary>
    private WeatherController _weatherController;
    [JsonProperty] public float ForecastPoints { get; private set; }
    [JsonProperty] public float CurrentForecastCost { get; private set; }
    [JsonProperty] public int DevelopedForecastEntries { get; private set; }
    [JsonProperty] public WeatherStateSerialized CurrentWeather { get; private set; }
    [JsonProperty] public List<WeatherStateSerialized> WeatherForecast { get; private set; }
    [JsonProperty] public List<WeatherStateSerialized> WeatherHistory { get; private set; }

    public void Serialize(WeatherController weatherController)
    {
        _weatherController = weatherController;
        ForecastPoints = weatherController.ForecastPoints;
        CurrentForecastCost = weatherController.CurrentForecastCost;
        DevelopedForecastEntries = weatherController.DevelopedForecastEntries;
        // A record is always created, even when the current weather is null; in that case all its
        // values stay zero and false.
        CurrentWeather = new WeatherStateSerialized(weatherController.CurrentWeather);
        
        // Each call builds fresh lists, so serializing twice replaces the earlier entries instead
        // of appending to them.
        WeatherForecast = new List<WeatherStateSerialized>(weatherController.Forecast.Count);
        for (int index = 0; index < weatherController.Forecast.Count; index++)
        {
            WeatherState weatherState = weatherController.Forecast[index];
            WeatherForecast.Add(new WeatherStateSerialized(weatherState));
        }
        
        WeatherHistory = new List<WeatherStateSerialized>(weatherController.History.Count);
        for (int index = 0; index < weatherController.History.Count; index++)
        {
            WeatherState weatherState = weatherController.History[index];
            WeatherHistory.Add(new WeatherStateSerialized(weatherState));
        }
    }
}

public class WeatherStateSerialized
{
    [JsonProperty] public float Clouds { get; private set; }
    [JsonProperty] public float Precipitation { get; private set; }
    [JsonProperty] public float Temperature { get; private set; }
    [JsonProperty] public float WindDirection { get; private set; }
    [JsonProperty] public float WindStrength { get; private set; }
    [JsonProperty] public bool IsFullMoon { get; private set; }

    /// <summary>
    /// A null weather state gives a record with every number 0 and IsFullMoon false, rather than a
    /// null record.
    /// </summary>
    public WeatherStateSerialized(WeatherState weatherState)
    {
        if (weatherState == null)
        { return; }
        
        Clouds = weatherState.clouds;
        Precipitation = weatherState.precipitation;
        Temperature = weatherState.temperature;
        WindDirection = weatherState.windDirection;
        WindStrength = weatherState.windStrength; 
        IsFullMoon = weatherState.isFullMoon;
    }
}
