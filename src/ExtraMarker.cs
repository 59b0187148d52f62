/*
 * Marker decoration whose smoke variant turns with the wind. Init subscribes to both weather
 * change events and applies the current weather at once, and OnDestroy unsubscribes. Other marker
 * types skip both steps.
 */
using Controllers.Weather;
using UnityEngine;

public class ExtraMarker: MonoBehaviour
{
    private WeatherController _weatherController;
    public enum ExtraMarkerTypes
    {
        None,
        Signal,
        Smoke
    }

    public ExtraMarkerTypes extraMarkerType;


    public void Init(WeatherController weatherController)
    {
        if (extraMarkerType != ExtraMarkerTypes.Smoke) return;
        
        _weatherController = weatherController;
        _weatherController.OnWeatherChanged += AdjustToWeather;
        _weatherController.OnWeatherChangedImmediately += AdjustToWeather;
        AdjustToWeather(_weatherController.CurrentWeather);
    }

    private void OnDestroy()
    {
        if (extraMarkerType != ExtraMarkerTypes.Smoke) return;
        _weatherController.OnWeatherChanged -= AdjustToWeather;
        _weatherController.OnWeatherChangedImmediately -= AdjustToWeather;
    }

    private void AdjustToWeather(WeatherState weatherState)
    {
        // The base rotation is Euler (-90, 0, -90), and the wind direction is added to Z in
        // degrees. For example, wind 45 gives (-90, 0, -45), and a null state keeps the base
        // rotation.
        var rot = new Vector3(-90,0,-90);
        if(weatherState!=null) rot.z += weatherState.windDirection;
        transform.localRotation = Quaternion.Euler(rot);
    }
}
