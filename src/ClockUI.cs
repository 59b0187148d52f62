/*
 * Drives an in-game clock widget: a dial icon that turns with gameplay time, hour and minute
 * labels with an optional AM/PM label, sunrise and sunset markers, a season image whose material
 * carries a night value, and a date and sun-hours tooltip. Init fills the label string caches that
 * UpdateClockText reads, so it needs to run before Start, and it subscribes to time and weather
 * events that drive most updates. Update turns the dial a little each frame and rewrites the text
 * on a timer, while each hour event snaps the dial to its exact angle.
 */
using DG.Tweening;
using Settings;
using Controllers.Pausing;
using Controllers.Time;
using Controllers.Weather;
using UI.Clock;
using UnityEngine;
using UnityEngine.UI;

public class ClockUI : MonoBehaviour
{
    [SerializeField] private Image timeOfDayImage;
    [SerializeField] private Transform timeIconToRotate;
    [SerializeField] private Image seasonImage;
    [SerializeField] private UI.Tooltips.TooltipTriggerUI[] tooltipTriggerUI;

    /// <summary>
    /// Degrees per clock second; multiplied by a count of seconds it gives a z angle, e.g. 6 hours
    /// = 21600 s gives -90 degrees.
    /// </summary>
    private const float AngleInSec = -0.00416666666666667f;
    private Quaternion _timeIconRotation;
    private Material _gradientMaterial;
    private TimeController _timeController;
    private WeatherController _weatherController;

    [SerializeField] private TMPro.TextMeshProUGUI hourLabel;
    [SerializeField] private TMPro.TextMeshProUGUI minutesLabel;
    [SerializeField] private TMPro.TextMeshProUGUI formatLabel;
    [SerializeField] private TimeSpeedPanel timeSpeedPanel;
    [SerializeField] private DaySetter daySetter;

    [SerializeField] private ClockMainIconChanger mainIconChanger;
    [SerializeField] private Transform sunriseIndicator;
    [SerializeField] private Transform sunsetIndicator;

    public float clockDeltaTimeSeconds;
    
    private float _timeToRefresh;
    private const float RefreshInterval = 0.4f;
    /// <summary>
    /// Cached zero-padded strings indexed by hour and minute, so text refreshes look values up
    /// instead of formatting them.
    /// </summary>
    private readonly string[] _hours = new string[24];
    private readonly string[] _minutes = new string[60];

    private Season _currentSeason;

    private const string AmTimeFormatLabel = "AM";
    private const string PmTimeFormatLabel = "PM";

    public void Init(TimeController timeController, WeatherController weatherController, PauseController pauseController,
        TimeChangerController timeChangerController, TimeSpeedSetter timeSpeedSetter, UIConfig uiConfig)
    {
        for (var i = 0; i < _hours.Length; i++)
        {
            // The "00" format pads single digits, e.g. 7 becomes "07".
            _hours[i] = $"{i:00}";
        }

        for (var i = 0; i < _minutes.Length; i++)
        {
            _minutes[i] = $"{i:00}";
        }

        _timeController = timeController;
        // OnTimeOfDayChanged is static on TimeController, while the handlers below attach to the
        // instance; OnDestroy removes each handler added here.
        TimeController.OnTimeOfDayChanged += SetTimeOfDaySprite;
        _timeController.OnHourChanged += SetHourOnClock;
        _timeController.OnHourChanged += UpdateTimeOfDaySprite;
        _timeController.OnHourChanged += CheckCurrentSeasonChanged;
        _timeController.OnDayChanged += SetDayTooltip;
        _timeController.OnSunHoursUpdate += SetSunIndicators;

        _weatherController = weatherController;
        _weatherController.OnWeatherChanged += HandleOnWeatherChanged;
        _weatherController.OnWeatherChangedImmediately += HandleOnWeatherChanged;

        timeSpeedPanel.Init(timeChangerController, timeSpeedSetter, uiConfig);
        daySetter.Init(_timeController);
        
        // Runs once at setup so the season images are set before the first hour event.
        CheckCurrentSeasonChanged();
        // Builds the tooltip once now so it has text before the first OnDayChanged event.
        SetDayTooltip(1);
    }

    private void Start()
    {
        UpdateClockText();
        // Stored so LateUpdate can hold the time-of-day image at this rotation whatever rotation
        // the dial gets in Update.
        _timeIconRotation = transform.rotation;
        SetHourOnClock();
        // A copy of the material, so SetColor changes only this image and not the shared asset.
        _gradientMaterial = new Material(seasonImage.material);
        SetRefreshInterval();
    }

    private void HandleOnWeatherChanged(WeatherState weatherState)
    {
        mainIconChanger.SetWindSpeed(weatherState.windStrength);
        mainIconChanger.SetCloudsOpacity(weatherState.clouds);
    }

    private void UpdateTimeOfDaySprite()
    {
        SetTimeOfDaySprite(_timeController.ActiveTimeOfDay);
    }

    private void SetDayTooltip(int day)
    {
        var tooltip =
            Language.LEManager.Get("Simple_Tooltip_Desc_ClockUI_Date").Replace("{x}", $"{_timeController.Month:00}.{_timeController.Year}\n"); 
        
        // Converts fractional hours to a TimeSpan, e.g. a sunset hour of 19.5 gives 1170 minutes,
        // i.e. 19:30.
        var sunriseTime = System.TimeSpan.FromMinutes(TimeController.SunriseHour * 60f);
        var sunsetTime = System.TimeSpan.FromMinutes(TimeController.SunsetHour * 60f);

        if (GameSettings.Instance.FormatOfTime == TimeFormat.H12)
        {
            tooltip += Language.LEManager.Get("Simple_Tooltip_Desc_ClockUI_Sunrise_Hour")
                .Replace("{x}", $"{sunriseTime.Hours:00}.{sunriseTime.Minutes:00} AM\n");
            tooltip += Language.LEManager.Get("Simple_Tooltip_Desc_ClockUI_Sunset_Hour")
                .Replace("{x}", $"{sunsetTime.Hours-12:00}.{sunsetTime.Minutes:00} PM");
        }
        else
        {
            tooltip += Language.LEManager.Get("Simple_Tooltip_Desc_ClockUI_Sunrise_Hour")
                .Replace("{x}", $"{sunriseTime.Hours:00}.{sunriseTime.Minutes:00}\n");
            tooltip += Language.LEManager.Get("Simple_Tooltip_Desc_ClockUI_Sunset_Hour")
                .Replace("{x}", $"{sunsetTime.Hours:00}.{sunsetTime.Minutes:00}");
        }

        // Every assigned trigger gets the same text.
        foreach (var t in tooltipTriggerUI)
        {
            t.SetId(tooltip);
        }
    }

    private void SetHourOnClock()
    {
        // Sets the absolute angle from the seconds elapsed today, replacing whatever the per-frame
        // increments in Update had added up to.
        timeIconToRotate.localEulerAngles = new Vector3(0, 0,
            AngleInSec * TimeController.CurrentDayGameplaySeconds *
            TimeController.ClockSecondsToGameplaySecondsRatio);
        UpdateClockText();
    }

    private void SetTimeOfDaySprite(TimesOfDayContainer.TimeOfDay timeOfDay)
    {
        timeOfDayImage.sprite = timeOfDay.Sprite;
        mainIconChanger.ChangeTimeOfDay(timeOfDay.TimeOfDayType);
    }

    internal void SetColor(float nightValue)
    {
        // Writes the night value into the copied material and reassigns it to the image.
        _gradientMaterial.SetFloat(ColorSwitcher.nightPropertyId, nightValue);
        seasonImage.material = _gradientMaterial;
    }

    private void Update()
    {
        // Gameplay delta converted to clock seconds; public so other code can read this frame's
        // value.
        clockDeltaTimeSeconds = TimeController.GameplayDeltaTime * TimeController.ClockSecondsToGameplaySecondsRatio;
        var angle = AngleInSec * clockDeltaTimeSeconds;
        timeIconToRotate.Rotate(Vector3.forward, angle);

        
        // The text is rewritten once the countdown, measured in gameplay delta time, drops below
        // zero, then it restarts at RefreshInterval.
        if ((_timeToRefresh -= TimeController.GameplayDeltaTime) < 0f)
        {
            SetRefreshInterval();
            UpdateClockText();
        }

        mainIconChanger.ChangeTimeOfDayColor();
    }

    private void SetRefreshInterval()
    {
        _timeToRefresh = RefreshInterval;
    }

    private void LateUpdate()
    {
        timeOfDayImage.transform.rotation = _timeIconRotation;
    }

    private void UpdateClockText()
    {
        var timeSpan = TimeController.GetTimeSpan();
        // The TimeSpan hour and minute index the caches directly, so hours range 0 to 23 and
        // minutes 0 to 59.
        var hours = _hours[timeSpan.Hours];
        var minutes = _minutes[timeSpan.Minutes];
        hourLabel.text = hours;
        minutesLabel.text = minutes;
        formatLabel.text = "";
        if (GameSettings.Instance.FormatOfTime == TimeFormat.H12)
        {
            // Hours 13 to 23 show minus 12 with PM, e.g. 15 shows "03" PM; 12 stays "12" PM; 0 to
            // 11 keep their value with AM.
            if (int.Parse(hours) > 12)
            {
                hourLabel.text = _hours[timeSpan.Hours-12];
                formatLabel.text = PmTimeFormatLabel;
            }
            else if(int.Parse(hours) == 12)
            {
                formatLabel.text = PmTimeFormatLabel;
            }
            else
            {
                formatLabel.text = AmTimeFormatLabel;
            }
        }
    }

    private void CheckCurrentSeasonChanged()
    {
        // Checked on every hour change, but images are only swapped when the season differs from
        // the one last applied.
        if (_currentSeason == _weatherController.CurrentSeason) return;

        _currentSeason = _weatherController.CurrentSeason;
        mainIconChanger.SetCurrentSeasonImages(_currentSeason);
    }

    private void SetSunIndicators(float sunriseHour, float highestSunHour, float sunsetHour)
    {
        SetSunriseIndicator(sunriseHour);
        // The sunset marker is placed at 24 minus the sunrise hour, e.g. sunrise 6 puts it at 18.
        SetSunsetIndicator(24f - sunriseHour);
    }

    private void SetSunriseIndicator(float sunriseHour)
    {
        var localEulerAngles = sunriseIndicator.localEulerAngles;
        localEulerAngles.z = AngleInSec * sunriseHour * 3600f;
        // DORotate tweens the marker to the new angle over 2 seconds instead of jumping.
        sunriseIndicator.DORotate(localEulerAngles, 2f);
    }

    private void SetSunsetIndicator(float sunsetHour)
    {
        var localEulerAngles = sunsetIndicator.localEulerAngles;
        localEulerAngles.z = AngleInSec * sunsetHour * 3600f;
        sunsetIndicator.DORotate(localEulerAngles, 2f);
    }

    private void OnDestroy()
    {
        TimeController.OnTimeOfDayChanged -= SetTimeOfDaySprite;
        _timeController.OnHourChanged -= SetHourOnClock;
        _timeController.OnHourChanged -= UpdateTimeOfDaySprite;
        _timeController.OnHourChanged -= CheckCurrentSeasonChanged;
        _timeController.OnDayChanged -= SetDayTooltip;
        _timeController.OnSunHoursUpdate -= SetSunIndicators;
        
        _weatherController.OnWeatherChanged -= HandleOnWeatherChanged;
        _weatherController.OnWeatherChangedImmediately -= HandleOnWeatherChanged;
    }
}
