/*
 * Blends scene post-processing and a global night shader value between day, night and winter-night
 * looks as the game clock passes sunrise and sunset. Awake caches effect overrides from the main
 * volume and a separate winter profile, computes one-hour blend windows centred on sunrise and
 * sunset, and snaps to the look for the current hour. Update then advances the blends each frame
 * while enabledPP is set. All paths share _previousPostProcess and _currentPostProcess: when the
 * current look changes, the old one becomes previous, which picks each blend's start values.
 * Injection in Init must precede Awake, whose snap may reach the weather controller, and Start's
 * subscriptions.
 */
using Controllers.Time;
using UI;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

public class ColorSwitcher : MonoBehaviour
{
    [Header("Post Process")] [SerializeField]
    private PostProcessVolume ppVolume;

    /// <summary>
    /// This class only reads its ColorGrading and AutoExposure overrides as winter-night endpoints;
    /// the volume keeps its own profile.
    /// </summary>
    [SerializeField] private PostProcessProfile nightWinterProfile;

    private AmbientOcclusion ambientOcclusion;
    private ColorGrading colorGrading;
    /// <summary>
    /// Winter overrides are only lerp endpoints; the colorGrading and _defaultAutoExposure taken
    /// from the volume are the ones written.
    /// </summary>
    private ColorGrading _winterColorGrading;
    private AutoExposure _winterAutoExposure;
    private AutoExposure _defaultAutoExposure;

    /// <summary>
    /// Which look was last applied; day and night also serve as blend sources for the other looks.
    /// </summary>
    private enum PostProcessType
    {
        day,
        night,
        winterNight,
    }

    private const string NIGHT_PROPERTY_NAME = "_Night";
    /// <summary>
    /// Length of each sunrise and sunset blend window in game hours, and the divisor in SetPPValue;
    /// at 1, a step of 0..1 maps straight to the lerp factor.
    /// </summary>
    private const float PpTimeDifference = 1f;
    private const int hoursPerDay = 24;
    /// <summary>
    /// Cached ID of the global _Night shader float, set in the static constructor so every instance
    /// shares it.
    /// </summary>
    public static readonly int nightPropertyId;

    /// <summary>
    /// Paired day and night targets; a blend from night to day runs from the *_Night_PP value to
    /// the *_Day_PP value, and the reverse for day to night.
    /// </summary>
    [SerializeField] float radius_Day_PP = 0.5f;
    [SerializeField] float radius_Night_PP = 0.7f;

    [SerializeField] float saturation_Day_PP;
    [SerializeField] float saturation_Night_PP = 100f;

    [SerializeField] float contrast_Day_PP = 14f;
    [SerializeField] float contrast_Night_PP = 25f;

    [SerializeField] float blue_Day_PP = 100f;
    [SerializeField] float blue_Night_PP = 138f;

    /// <summary>
    /// Last value sent to the global shader float, kept serialized so it shows in the inspector.
    /// </summary>
    [SerializeField, Range(0, 1)] private float nightValue;

    /// <summary>
    /// Gates only the per-frame blending in UpdatePostProcess; the instant snap in Awake and on
    /// manual hour changes runs regardless.
    /// </summary>
    [SerializeField] private bool enabledPP;

    [Inject] private Controllers.FogOfWarController _fogOfWarController;

    /// <summary>
    /// Window end hours, recomputed whenever sun hours change; the start hours are read live from
    /// the time controller.
    /// </summary>
    private float _sunriseLerpHourEnd;
    private float _sunsetLerpHourEnd;
    /// <summary>
    /// Windows start half an hour before the sun event, so a sunset at 19 gives a window from 18.5
    /// to 19.5.
    /// </summary>
    private float SunsetLerpHourStart => Controllers.Time.TimeController.SunsetHour - 0.5f;
    private float SunriseLerpHourStart => Controllers.Time.TimeController.SunriseHour - 0.5f;

    private TimeController _timeController;
    private TimePanelCanvas _timePanelCanvas;
    private Controllers.Weather.WeatherController _weatherController;

    /// <summary>
    /// Awake seeds previous as night and current as day, so the first day blend starts from night
    /// values.
    /// </summary>
    private PostProcessType _previousPostProcess;
    private PostProcessType _currentPostProcess;

    /// <summary>
    /// Game hours after sunset over which the land changes for forming or melting ice.
    /// </summary>
    private float _landAppearanceChangeTime;

    [Inject]
    private void Init(TimeController timeController, TimePanelCanvas timePanelCanvas, Controllers.Weather.WeatherController weatherController,
        Controllers.Weather.WeatherConfig weatherConfig)
    {
        _timeController = timeController;
        _timePanelCanvas = timePanelCanvas;
        _weatherController = weatherController;
        // Converts gameplay seconds to game hours: with a 2400-second day one hour is 100 seconds,
        // so a snow time of 150 gives 1.5 hours.
        _landAppearanceChangeTime = weatherConfig.snowAndPuddlesTimeInGTS /
                                    (Controllers.Time.TimeController.DayLengthInGameplaySeconds / hoursPerDay);
    }

    static ColorSwitcher()
    {
        // The ID is looked up once, so the per-frame SetGlobalFloat calls use it instead of the
        // property name.
        nightPropertyId = Shader.PropertyToID(NIGHT_PROPERTY_NAME);
    }

    private void Awake()
    {
        // Resets the global night value before the instant snap below sets 0 or 1.
        Shader.SetGlobalFloat(nightPropertyId, 0);

        // Later code uses these fields with no null checks, so each profile needs every effect
        // read from it here.
        ppVolume.profile.TryGetSettings(out ambientOcclusion);

        ppVolume.profile.TryGetSettings(out colorGrading);
        ppVolume.profile.TryGetSettings(out _defaultAutoExposure);
        nightWinterProfile.TryGetSettings(out _winterColorGrading);
        nightWinterProfile.TryGetSettings(out _winterAutoExposure);

        _previousPostProcess = PostProcessType.night;
        _currentPostProcess = PostProcessType.day;

        // Window ends must exist before the snap, which compares the current hour with them.
        SetSunsetSunriseHour();

        // Applies full day or full night at once so the scene is right before any blend window is
        // reached.
        SetCurrentPostProcessInstant();

        // Removed again in OnDestroy; the direct call applies the current setting immediately.
        Settings.SettingsApplier.OnSettingsChanged += SetAmbientOcclusion;
        SetAmbientOcclusion();
    }

    private void Start()
    {
        // Sun hour changes move the windows, and a manual hour jump snaps the look instead of
        // waiting for a blend; both handlers are removed in OnDestroy.
        _timeController.OnSunHoursUpdate += UpdateSunHours;
        _timeController.OnHourChangedManually += SetCurrentPostProcessInstant;
    }

    private void OnDestroy()
    {
        _timeController.OnSunHoursUpdate -= UpdateSunHours;
        _timeController.OnHourChangedManually -= SetCurrentPostProcessInstant;
        Settings.SettingsApplier.OnSettingsChanged -= SetAmbientOcclusion;
    }

    private void SetAmbientOcclusion()
    {
        // Only switches the ambient occlusion override on or off; its radius is still blended
        // either way.
        ambientOcclusion.active = Settings.GameSettings.Instance.AmbientOcclusion;
    }

    /// <summary>
    /// The event's hour arguments are ignored; the windows are rebuilt from the time controller's
    /// static hours.
    /// </summary>
    private void UpdateSunHours(float sunriseHour, float highestSunHour, float sunsetHour)
    {
        SetSunsetSunriseHour();
    }

    private void SetSunsetSunriseHour()
    {
        // The seconds-per-hour factor cancels, so each window end is its start plus
        // PpTimeDifference hours: a sunrise at 6 gives a window from 5.5 to 6.5.
        var hourInDayRealSecondsCount = Controllers.Time.TimeController.DayLengthInSeconds / hoursPerDay;
        var TimeDifference = PpTimeDifference * hourInDayRealSecondsCount;
        _sunriseLerpHourEnd = SunriseLerpHourStart + TimeDifference /
            hourInDayRealSecondsCount;
        _sunsetLerpHourEnd = SunsetLerpHourStart + TimeDifference
            / hourInDayRealSecondsCount;
    }

    private void SetCurrentPostProcessInstant()
    {
        var hour = Controllers.Time.TimeController.Hour;
        // Before the sunrise window or after the sunset window means full night, applied with step
        // 1 and night value 1.
        if (hour < SunriseLerpHourStart || hour > _sunsetLerpHourEnd)
        {
            SetPostProcessValue(TimeOfDayType.Night, PpTimeDifference);
            SetNightValue(1f);
            return;
        }

        // Hours left here lie between the sunrise window's start and the sunset window's end. When
        // the sunrise window ends before the sunset window starts, one test always holds, so hours
        // inside either window also snap to full day.
        if (hour > _sunriseLerpHourEnd || hour < SunsetLerpHourStart)
        {
            SetPostProcessValue(TimeOfDayType.Day, PpTimeDifference);
            SetNightValue(0f);
        }
    }

    private void SetPostProcessValue(TimeOfDayType timeOfDayType, float step)
    {
        // Only the day branch records the look change here; the night branch leaves that to
        // SetNightPostProcess, which also chooses between regular and winter night.
        switch (timeOfDayType)
        {
            case TimeOfDayType.Day:
                if (_currentPostProcess != PostProcessType.day)
                {
                    _previousPostProcess = _currentPostProcess;
                }

                _currentPostProcess = PostProcessType.day;
                SetDayPostProcess(step);

                break;
            case TimeOfDayType.Night:
                SetNightPostProcess(step);
                break;
        }
    }

    private void Update()
    {
        UpdatePostProcess();
    }

    private void UpdatePostProcess()
    {
        // When disabled, the look stays wherever the last snap left it.
        if (!enabledPP)
        {
            return;
        }

        var hour = Controllers.Time.TimeController.Hour;

        // The sunset window is tested first, so it wins if the two windows ever overlap.
        if (hour >= SunsetLerpHourStart && hour <= _sunsetLerpHourEnd)
        {
            // Fraction of the window elapsed: with a sunset at 19 and hour 18.75, (18.75 - 18.5) /
            // 1 gives 0.25.
            var step = 1 / (_sunsetLerpHourEnd - SunsetLerpHourStart) * (hour - SunsetLerpHourStart);
            SetPostProcessValue(TimeOfDayType.Night, step);
            // The shader night value runs from 0.4 to 0.6 across the window (0.45 at step 0.25),
            // while fog and clock get the raw 0 to 1 step.
            SetNightValue(0.2f * step + 0.4f);
            SetRawNightValue(step);
        }
        else if (hour >= SunriseLerpHourStart && hour <= _sunriseLerpHourEnd)
        {
            // Same fraction for sunrise; the night value falls from 0.6 to 0.4 and the raw value
            // from 1 to 0 as the step rises.
            var step = 1 / (_sunriseLerpHourEnd - SunriseLerpHourStart) * (hour - SunriseLerpHourStart);
            SetPostProcessValue(TimeOfDayType.Day, step);
            SetNightValue(0.2f * (1 - step) + 0.4f);
            SetRawNightValue(1f - step);
        }
        else if (hour > _sunsetLerpHourEnd &&
                 hour < Controllers.Time.TimeController.SunsetHour + _landAppearanceChangeTime)
        {
            // The branch spans from the sunset window's end to SunsetHour plus
            // _landAppearanceChangeTime, so this span is that time minus half an hour. With 1.5
            // hours and a sunset at 19, hours 19.5 to 20.5 give step 0 to 1, so hour 20 gives 0.5.
            // A time of half an hour or less never enters the branch.
            var landAppearanceChangeTime = _landAppearanceChangeTime - (_sunsetLerpHourEnd - Controllers.Time.TimeController.SunsetHour);
            var step = (hour - _sunsetLerpHourEnd) / landAppearanceChangeTime;
            
            // The look changes here only while ice is forming or melting; otherwise the night look
            // left by the sunset blend stays.
            if (_weatherController.IsCreatingIceSheet)
            {
                if (_currentPostProcess != PostProcessType.winterNight)
                {
                    _previousPostProcess = _currentPostProcess;
                }

                _currentPostProcess = PostProcessType.winterNight;
                SetWinterNightPostProcess(step);
            }
            else if (_weatherController.IsMeltingIceSheet)
            {
                if (_currentPostProcess != PostProcessType.night)
                {
                    _previousPostProcess = _currentPostProcess;
                }

                _currentPostProcess = PostProcessType.night;
                SetRegularNightPostProcess(step);
            }
        }
    }

    private void SetPPValue(FloatParameter floatParameter, float startingValue, float targetValue, float elapsed)
    {
        // Mathf.Lerp clamps the factor to 0..1, so a step that overshoots on a late frame still
        // lands on the target.
        floatParameter.value = Mathf.Lerp(startingValue, targetValue, elapsed / PpTimeDifference);
    }

    private void SetNightPostProcess(float step)
    {
        // Standing ice selects the winter look during the sunset blend; the later land-change
        // branch in UpdatePostProcess decides by forming or melting ice instead.
        if (_weatherController.IsIceSheet())
        {
            if (_currentPostProcess != PostProcessType.winterNight)
            {
                _previousPostProcess = _currentPostProcess;
            }

            _currentPostProcess = PostProcessType.winterNight;
            SetWinterNightPostProcess(step);
        }
        else
        {
            if (_currentPostProcess != PostProcessType.night)
            {
                _previousPostProcess = _currentPostProcess;
            }

            _currentPostProcess = PostProcessType.night;
            SetRegularNightPostProcess(step);
        }
    }

    private void SetDayPostProcess(float step)
    {
        // Start values depend on the look being left; if previous is day, nothing is written.
        if (_previousPostProcess == PostProcessType.night)
        {
            SetPPValue(ambientOcclusion.radius, radius_Night_PP, radius_Day_PP, step);
            SetPPValue(colorGrading.saturation, saturation_Night_PP, saturation_Day_PP, step);
            SetPPValue(colorGrading.contrast, contrast_Night_PP, contrast_Day_PP, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, blue_Night_PP, blue_Day_PP, step);
            // From plain night, exposure is pinned at min 0, max 0 and key 1 rather than blended,
            // since both endpoints are equal.
            SetPPValue(_defaultAutoExposure.minLuminance, 0, 0, step);
            SetPPValue(_defaultAutoExposure.maxLuminance, 0f, 0f, step);
            SetPPValue(_defaultAutoExposure.keyValue, 1f, 1, step);
        }

        // From winter night the start values come from the winter profile, including exposure, so
        // exposure eases back to 0, 0 and 1.
        if (_previousPostProcess == PostProcessType.winterNight)
        {
            SetPPValue(ambientOcclusion.radius, radius_Night_PP, radius_Day_PP, step);
            SetPPValue(colorGrading.saturation, _winterColorGrading.saturation, saturation_Day_PP, step);
            SetPPValue(colorGrading.contrast, _winterColorGrading.contrast, contrast_Day_PP, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, _winterColorGrading.mixerBlueOutBlueIn.value, blue_Day_PP,
                step);
            SetPPValue(_defaultAutoExposure.minLuminance, _winterAutoExposure.minLuminance.value, 0, step);
            SetPPValue(_defaultAutoExposure.maxLuminance, _winterAutoExposure.maxLuminance.value, 0f, step);
            SetPPValue(_defaultAutoExposure.keyValue, _winterAutoExposure.keyValue.value, 1f, step);
        }
    }

    private void SetRegularNightPostProcess(float step)
    {
        // Mirrors SetDayPostProcess toward the night targets and again holds exposure at 0, 0 and
        // 1.
        if (_previousPostProcess == PostProcessType.day)
        {
            SetPPValue(ambientOcclusion.radius, radius_Day_PP, radius_Night_PP, step);
            SetPPValue(colorGrading.saturation, saturation_Day_PP, saturation_Night_PP, step);
            SetPPValue(colorGrading.contrast, contrast_Day_PP, contrast_Night_PP, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, blue_Day_PP, blue_Night_PP, step);
            SetPPValue(_defaultAutoExposure.minLuminance, 0, 0, step);
            SetPPValue(_defaultAutoExposure.maxLuminance, 0f, 0f, step);
            SetPPValue(_defaultAutoExposure.keyValue, 1f, 1f, step);
        }

        // Leaving winter night does not touch the ambient occlusion radius, which keeps whatever
        // the winter blend set.
        if (_previousPostProcess == PostProcessType.winterNight)
        {
            SetPPValue(colorGrading.saturation, _winterColorGrading.saturation, saturation_Night_PP, step);
            SetPPValue(colorGrading.contrast, _winterColorGrading.contrast, contrast_Night_PP, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, _winterColorGrading.mixerBlueOutBlueIn.value, blue_Night_PP,
                step);
            SetPPValue(_defaultAutoExposure.minLuminance, _winterAutoExposure.minLuminance.value, 0, step);
            SetPPValue(_defaultAutoExposure.maxLuminance, _winterAutoExposure.maxLuminance.value, 0f, step);
            SetPPValue(_defaultAutoExposure.keyValue, _winterAutoExposure.keyValue.value, 1f, step);
        }
    }

    private void SetWinterNightPostProcess(float step)
    {
        // Only a blend from day moves the ambient occlusion radius; from plain night the radius is
        // left as is.
        if (_previousPostProcess == PostProcessType.day)
        {
            SetPPValue(ambientOcclusion.radius, radius_Day_PP, radius_Night_PP, step);
            SetPPValue(colorGrading.saturation, saturation_Day_PP, _winterColorGrading.saturation, step);
            SetPPValue(colorGrading.contrast, contrast_Day_PP, _winterColorGrading.contrast, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, blue_Day_PP, _winterColorGrading.mixerBlueOutBlueIn.value, step);
        }

        if (_previousPostProcess == PostProcessType.night)
        {
            SetPPValue(colorGrading.saturation, saturation_Night_PP, _winterColorGrading.saturation, step);
            SetPPValue(colorGrading.contrast, contrast_Night_PP, _winterColorGrading.contrast, step);
            SetPPValue(colorGrading.mixerBlueOutBlueIn, blue_Night_PP, _winterColorGrading.mixerBlueOutBlueIn.value,
                step);
        }

        // Exposure always starts from 0, 0 and 1, whichever look is being left.
        SetPPValue(_defaultAutoExposure.minLuminance, 0, _winterAutoExposure.minLuminance.value, step);
        SetPPValue(_defaultAutoExposure.maxLuminance, 0f, _winterAutoExposure.maxLuminance.value, step);
        SetPPValue(_defaultAutoExposure.keyValue, 1f, _winterAutoExposure.keyValue.value, step);
    }

    private void SetRawNightValue(float value)
    {
        // Forwards the unscaled 0..1 blend to fog and clock colour; only the window blends call
        // this, not the instant snap.
        _fogOfWarController.UpdateFog(value);
        _timePanelCanvas.SetClockColor(value);
    }

    private void SetNightValue(float value)
    {
        nightValue = value;
        // A single global float, seen by any shader that reads _Night.
        Shader.SetGlobalFloat(nightPropertyId, nightValue);
    }
}
