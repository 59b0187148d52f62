/*
 * Fills a weather panel with the location, sunrise and sunset times, the current temperature and
 * weather art, and a row of month entries showing the developed forecast. Zenject calls Construct
 * with the controllers and config, Awake caches localized strings, and ShowPanel then reads
 * WeatherController state and pushes it into the serialized widgets. While shown, the panel
 * listens to the controller so temperature changes update the text and weather changes rebuild the
 * whole panel; ClosePanel drops those listeners. Its icon and tooltip helpers are public so other
 * UI can reuse the same rules.
 */
using System;
using System.Linq;
using Controllers.Time;
using Controllers.Weather;
using Language;
using MapEssentials;
using Settings;
using TMPro;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Gameplay.Weather.UI
{
    public class WeatherPanel : MonoBehaviour
    {
        [SerializeField] private EventTriggerComponent closeButton;

        [SerializeField] private Image _skyBackground;
        [SerializeField] private Image _currentWeatherIcon;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private TextMeshProUGUI _currentTemperatureText;
        [SerializeField] private TextMeshProUGUI _temperatureUnitText;
        [SerializeField] private TextMeshProUGUI _sunriseHourText;
        [SerializeField] private TextMeshProUGUI _sunsetHourText;
        [SerializeField] private TextMeshProUGUI _locationText;
        [SerializeField] private TextMeshProUGUI _hintText;
        /// <summary>
        /// Entry 0 is today; entry i shows the month i ahead, fed from forecast slots 2i for the
        /// day and 2i+1 for the night.
        /// </summary>
        [SerializeField] private WeatherMonth[] _monthList;
        [SerializeField] private Image _exclamationMark;
        [SerializeField] private TooltipTriggerUI _exclamationMarkTooltip;

        /// <summary>
        /// Prefix joined with an EMonth name to build each month's translation key.
        /// </summary>
        private const string
            monthTranslationKey = "StaticTranslate.Month.";

        private const string
            superMoonTranslationKey = "Code.weather.superMoon";

        private const string
            superStormTranslationKey = "Code.weather.superStorm";

        private const string
            productionEfficiencyReducedTranslationKey = "Code.weather.productionEfficiencyReduced";

        private const string
            frostHelpsInfectedTranslationKey = "Code.weather.frostHelpsInfected";

        private const string
            todayTranslationKey = "Code.weather.today";

        private const string
            titleTranslationKey = "Simple_Tooltip_Desc_Weather_Btn";

        public event Action OnPanelClose;

        private WeatherController _weatherController;
        private TimeController _timeController;
        private Map _map;
        private string _superMoonText;
        private string _superStormText;
        private string _productionEfficiencyText;
        private string _frostHelpsInfectedText;
        private string _todayText;

        /// <summary>
        /// Read from the config's maxTemperatureAffectingEfficiency; daytime temperatures below it
        /// add the production efficiency warning.
        /// </summary>
        private float _minTemperatureNotAffectingProductionEfficiency;

        private Color _greenColor;

        [Inject]
        public void Construct(WeatherController weatherController, TimeController timeController, Map map,
            WeatherConfig weatherConfig)
        {
            // Subscribes the pointer overload of ClosePanel, which only raises OnPanelClose;
            // OnDestroy removes it.
            closeButton.OnPointerClickAction += ClosePanel;

            _weatherController = weatherController;
            _timeController = timeController;
            _exclamationMarkTooltip.Init();

            _map = map;

            _minTemperatureNotAffectingProductionEfficiency = weatherConfig.maxTemperatureAffectingEfficiency;
        }

        private void Awake()
        {
            // Texts are cached once when the object wakes and reused by every ShowPanel call.
            _superMoonText = LEManager.Get(superMoonTranslationKey);
            _superStormText = LEManager.Get(superStormTranslationKey);
            _productionEfficiencyText = LEManager.Get(productionEfficiencyReducedTranslationKey);
            _frostHelpsInfectedText = LEManager.Get(frostHelpsInfectedTranslationKey);
            _todayText = LEManager.Get(todayTranslationKey);
            _headerText.text = LEManager.Get(titleTranslationKey);
            // The parse result is ignored; _greenColor marks super moon warnings.
            ColorUtility.TryParseHtmlString("#4AFC9E", out _greenColor);
        }

        /// <summary>
        /// Must follow Construct and Awake, which supply the controllers, map and cached strings;
        /// every call rewrites all widgets from current state.
        /// </summary>
        public void ShowPanel()
        {
            _locationText.text = _map.CityName;

            // Turns the fraction of the hour into minutes: a sunrise of 6.5 gives 6.5 % 6 = 0.5
            // and 30 minutes, and the "0#" format prints 06 : 30.
            var minutes = Mathf.FloorToInt(60 * (TimeController.SunriseHour % Mathf.Floor(TimeController.SunriseHour)));
            _sunriseHourText.text = Mathf.FloorToInt(TimeController.SunriseHour).ToString("0#") + " : " +
                                    minutes.ToString("0#");

            minutes = Mathf.FloorToInt(60 * (TimeController.SunsetHour % Mathf.Floor(TimeController.SunsetHour)));
            _sunsetHourText.text = Mathf.FloorToInt(TimeController.SunsetHour).ToString("0#") + " : " +
                                   minutes.ToString("0#");

            // Removing before adding keeps one subscription each, since ShowPanel runs again on
            // every weather change through UpdatePanel.
            _weatherController.OnTemperatureChange -= UpdateCurrentTemperature;
            _weatherController.OnWeatherChanged -= UpdatePanel;
            _weatherController.OnTemperatureChange += UpdateCurrentTemperature;
            _weatherController.OnWeatherChanged += UpdatePanel;

            // Writes the temperature text right away instead of waiting for the next
            // OnTemperatureChange.
            UpdateCurrentTemperature(_weatherController.CurrentWeather.temperature);

            // The current weather uses the time of day, while the forecast entries below pass
            // their own day or night flag.
            var isNight = TimeController.IsNight();
            _skyBackground.sprite = GetWeatherPicture(_weatherController.CurrentWeather, isNight);
            _currentWeatherIcon.sprite = GetWeatherIcon(_weatherController.CurrentWeather, isNight);
            var exclamationTooltipText = GetExclamationTooltipText(_weatherController.CurrentWeather, isNight);
            _exclamationMarkTooltip.SetId(exclamationTooltipText);
            _hintText.text = GetWeatherTooltipText(_weatherController.CurrentWeather, isNight);
            // Marker colour follows the same split as GetExclamationTooltipText: super moon only
            // at night, mega storm only by day.
            if (_weatherController.CurrentWeather.IsSuperMoon() && TimeController.IsNight())
            {
                _exclamationMark.gameObject.SetActive(true);
                _exclamationMark.color = _greenColor;
            }
            else if (_weatherController.CurrentWeather.IsMegaStorm() && !TimeController.IsNight())
            {
                _exclamationMark.gameObject.SetActive(true);
                _exclamationMark.color = Color.yellow;
            }
            else
            {
                _exclamationMark.gameObject.SetActive(false);
            }

            // Entry 0 is labelled today; entries from 1 name the month i ahead, wrapped by
            // GetMonthEnum.
            _monthList[0].SetMonth(_todayText);
            for (var i = 1; i < _monthList.Count(); i++)
            {
                _monthList[i].SetMonth(LEManager.Get(
                    string.Format("{0}{1}", monthTranslationKey, GetMonthEnum(_timeController.Month + i))));
            }

            // Today's day half always comes from Forecast[0]; the second argument is true during
            // daytime.
            _monthList[0].SetDayImage(GetWeatherIcon(_weatherController.Forecast[0], false), !TimeController.IsNight());
            var todayTemperatureString = GetTemperatureString(_weatherController.Forecast[0].temperature);
            SetDayTemperature(0, todayTemperatureString);

            _monthList[0].SetTemperatureHighlight(TimeController.IsNight());
            var tooltipText = GetExclamationTooltipText(_weatherController.Forecast[0], false);
            _monthList[0].SetDayExclamationMarks(tooltipText != "", tooltipText);
            _monthList[0].SetTooltipText(GetWeatherTooltipText(_weatherController.Forecast[0], false), true);
            _monthList[0].SetDayDevelopmentActive(false);
            // With no developed entries during the day, tonight stays hidden and may show the
            // development marker when scientists exist; otherwise Forecast[1] fills tonight.
            if (_weatherController.DevelopedForecastEntries == 0 && !TimeController.IsNight())
            {
                _monthList[0].DisableNight();
                _monthList[0].SetNightDevelopmentActive(_weatherController.ScientistsNumber > 0);
            }
            else
            {
                _monthList[0].SetNightImage(GetWeatherIcon(_weatherController.Forecast[1], true),
                    _weatherController.Forecast[1].IsSuperMoon(), TimeController.IsNight());
                var nightTemperatureString = GetTemperatureString(_weatherController.Forecast[1].temperature);
                SetNightTemperature(0, nightTemperatureString);

                tooltipText = GetExclamationTooltipText(_weatherController.Forecast[1], true);
                _monthList[0].SetNightExclamationMarks(tooltipText != "", tooltipText);
                _monthList[0].SetTooltipText(GetWeatherTooltipText(_weatherController.Forecast[1], true), false);

                _monthList[0].SetNightDevelopmentActive(false);
            }

            // DevelopedForecastEntries / 2 decides how far each month is revealed. With 2 entries,
            // month 1 shows its day from Forecast[2], hides its night and, if any scientists
            // exist, marks that night as in development; month 2 and later hide both halves and
            // show no marker.
            for (var i = 1; i < _monthList.Count(); i++)
            {
                if (_weatherController.DevelopedForecastEntries / 2 >= i)
                {
                    _monthList[i].SetDayImage(GetWeatherIcon(_weatherController.Forecast[2 * i], false), false);

                    tooltipText = GetExclamationTooltipText(_weatherController.Forecast[2 * i], false);
                    _monthList[i].SetDayExclamationMarks(tooltipText != "", tooltipText);
                    _monthList[i].SetTooltipText(GetWeatherTooltipText(_weatherController.Forecast[2 * i], false), true);
                    var dayTemperatureString = GetTemperatureString(_weatherController.Forecast[2 * i].temperature);
                    SetDayTemperature(i, dayTemperatureString);

                    _monthList[i].SetDayDevelopmentActive(false);
                    // The night of month i is shown once the developed count covers it: past i
                    // pairs, or exactly i pairs plus an odd extra entry.
                    if (_weatherController.DevelopedForecastEntries / 2 > i ||
                        _weatherController.DevelopedForecastEntries / 2 == i &&
                        _weatherController.DevelopedForecastEntries % 2f > 0.001f)
                    {
                        _monthList[i].SetNightImage(GetWeatherIcon(_weatherController.Forecast[2 * i + 1], true),
                            _weatherController.Forecast[2 * i + 1].IsSuperMoon(), false);

                        tooltipText = GetExclamationTooltipText(_weatherController.Forecast[2 * i + 1], true);
                        _monthList[i].SetNightExclamationMarks(tooltipText != "", tooltipText);
                        _monthList[i]
                            .SetTooltipText(GetWeatherTooltipText(_weatherController.Forecast[2 * i + 1], true), false);
                        var nightTemperatureString =
                            GetTemperatureString(_weatherController.Forecast[2 * i + 1].temperature);
                        _monthList[i].SetNightDevelopmentActive(false);
                        SetNightTemperature(i, nightTemperatureString);
                    }
                    else
                    {
                        _monthList[i].DisableNight();
                        // The development marker goes only on the first unrevealed slot, and only
                        // when scientists are working.
                        if (_weatherController.ScientistsNumber > 0 &&
                            _weatherController.DevelopedForecastEntries / 2 == i)
                        {
                            _monthList[i].SetNightDevelopmentActive(true);
                        }
                        else
                        {
                            _monthList[i].SetNightDevelopmentActive(false);
                        }
                    }
                }
                else
                {
                    // Months beyond the developed pairs show neither half.
                    _monthList[i].DisableDay();
                    _monthList[i].DisableNight();
                    _monthList[i].SetNightDevelopmentActive(false);
                    // Marks this month's day as in development only when the previous month's
                    // night was the last revealed slot.
                    if (_weatherController.ScientistsNumber > 0 &&
                        _weatherController.DevelopedForecastEntries / 2 == i - 1 &&
                        _weatherController.DevelopedForecastEntries % 2f > 0.001f)
                    {
                        _monthList[i].SetDayDevelopmentActive(true);
                    }
                    else
                    {
                        _monthList[i].SetDayDevelopmentActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only removes the controller subscriptions; hiding the object is left to the caller.
        /// </summary>
        public void ClosePanel()
        {
            _weatherController.OnTemperatureChange -= UpdateCurrentTemperature;
            _weatherController.OnWeatherChanged -= UpdatePanel;
        }

        public Sprite GetWeatherIcon(WeatherState weather, bool isNight)
        {
            // GetWeatherIconData may return null, in which case no sprite is returned.
            var weatherIconData = _weatherController.GetWeatherIconData(weather, isNight);

            return weatherIconData?.weatherIcon;
        }

        /// <summary>
        /// Returns an empty string when there is nothing to warn about, and callers test for that
        /// empty string to show or hide exclamation marks.
        /// </summary>
        public string GetExclamationTooltipText(WeatherState weather, bool isNight)
        {
            string result = "";
            if (!isNight && weather.IsMegaStorm())
            {
                result = _superStormText;
            }
            else if (isNight && weather.IsSuperMoon())
            {
                result = _superMoonText;
            }

            return result;
        }

        /// <summary>
        /// Builds newline-separated effect lines: daytime below the efficiency threshold adds the
        /// production warning, and at or below 0 degrees the frost line appears on nights without a
        /// super moon or days with a mega storm. For example, a day at -5 under a mega storm, with
        /// a threshold above -5, gets both lines.
        /// </summary>
        public string GetWeatherTooltipText(WeatherState weather, bool isNight)
        {
            string effectText = "";
            if (!isNight && weather.temperature < _minTemperatureNotAffectingProductionEfficiency)
            {
                if (effectText != "")
                {
                    effectText += "\n";
                }

                effectText += _productionEfficiencyText;
            }

            if (weather.temperature <= 0)
            {
                if (isNight && !weather.IsSuperMoon() || !isNight && weather.IsMegaStorm())
                {
                    if (effectText != "")
                    {
                        effectText += "\n";
                    }

                    effectText += _frostHelpsInfectedText;
                }
            }

            return effectText;
        }

        private void SetDayTemperature(int monthIndex, string temperature)
        {
            _monthList[monthIndex].SetDayTemperature(temperature);
        }

        private void SetNightTemperature(int monthIndex, string temperature)
        {
            _monthList[monthIndex].SetNightTemperature(temperature);
        }

        private Sprite GetWeatherPicture(WeatherState weather, bool isNight)
        {
            var weatherIconData = _weatherController.GetWeatherIconData(weather, isNight);

            return weatherIconData?.weatherPicture;
        }

        /// <summary>
        /// Multiples of 12 map to December and any other index to its remainder cast to EMonth, so
        /// month 11 plus 2 gives 13 and the enum value 1.
        /// </summary>
        private EMonth GetMonthEnum(int monthIndex)
        {
            EMonth result;
            if (monthIndex % 12 == 0)
            {
                result = EMonth.December;
            }
            else
            {
                result = (EMonth) (monthIndex % 12);
            }

            return result;
        }

        /// <summary>
        /// Weather changes rebuild the full panel rather than patching single widgets.
        /// </summary>
        private void UpdatePanel(WeatherState newWeather)
        {
            ShowPanel();
        }

        /// <summary>
        /// Only raises OnPanelClose; the listener decides how the panel closes.
        /// </summary>
        private void ClosePanel(PointerEventData eventData)
        {
            OnPanelClose?.Invoke();
        }

        /// <summary>
        /// Temperatures arrive in Celsius and are converted to Fahrenheit when the game setting
        /// asks for it; the unit label is set to match.
        /// </summary>
        private void UpdateCurrentTemperature(float temperature)
        {
            var isCelsius = GameSettings.Instance.Temperature == TemperatureUnits.Celsius;
            if (isCelsius)
            {
                _currentTemperatureText.text = NumbersContainer.GetTruncateFloatAsString(temperature);
                _temperatureUnitText.text = "C";
            }
            else
            {
                _currentTemperatureText.text =
                    NumbersContainer.GetTruncateFloatAsString(MetricLabels.CelsiusToFahrenheit(temperature));
                _temperatureUnitText.text = "F";
            }
        }

        /// <summary>
        /// Same unit rule as UpdateCurrentTemperature, returning the text for forecast entries
        /// without a unit label.
        /// </summary>
        private string GetTemperatureString(float temperature)
        {
            var isCelsius = GameSettings.Instance.Temperature == TemperatureUnits.Celsius;
            if (isCelsius)
            {
                return NumbersContainer.GetTruncateFloatAsString(temperature);
            }

            return NumbersContainer.GetTruncateFloatAsString(MetricLabels.CelsiusToFahrenheit(temperature));
        }

        private void OnDestroy()
        {
            closeButton.OnPointerClickAction -= ClosePanel;
        }
    }
}
