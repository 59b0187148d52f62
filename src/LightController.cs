/*
 * Drives the scene's directional light across the game day, reading TimeController.Hour every
 * frame. Rotation follows a fixed moon pose at night and a parabolic sun arc by day, with short
 * blended handovers around sunrise and sunset. Intensity, shadow strength and filter color change
 * inside the half hour before each of those, instantly when the hour is set by hand, or through a
 * slow snow fade at night. Color temperature interpolates between six keys rebuilt whenever the
 * sun hours change. Clouds scroll a material offset, and god rays play only while the active time
 * of day has no moon light.
 */
using System.Collections;
using Cameras;
using Controllers;
using Controllers.Time;
using Controllers.Weather;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using System;
using UnityEngine;
using Zenject;
using Core;
using Data.Building;
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Workers.WorkSystem;
using Settings;
using TMPro;
using UI;
using UI.Clock;
using Enum = System.Enum;
using ParticleSystem = UnityEngine.ParticleSystem;

public class LightController : MonoBehaviour
{
    [SerializeField] private Light sunLight;
    [SerializeField] private GameObject godRay;
    [SerializeField] private MeshRenderer clouds;
    /// <summary>
    /// Color temperatures in Kelvin that bound which temperatures are applied in winter (see
    /// SetSunColorTemperature).
    /// </summary>
    [SerializeField] private float winterNightColorTemperatureThreshold = 6500f;
    [SerializeField] private float winterSunriseAndSunsetColorTemperatureThreshold = 4400f;
    /// <summary>
    /// The serialized values are replaced in OnStart by a fresh six-entry array that
    /// UpdateLightColors fills.
    /// </summary>
    [SerializeField] private LightColor[] lightColorTemperatures;
    
    /// <summary>
    /// Filter tint for snowy nights; the default filter is plain white.
    /// </summary>
    [SerializeField] private Color winterNightLightFilterColor = new(0.2f, 0.3411765f, 0.6705883f);
    private readonly Color _defaultLightFilterColor = Color.white;
    
    [SerializeField] private Color megaStormLightFilterColor;
    
    private float _hour;

    private TimeController _timer;
    private TimeChangerController _timeChanger;
    private GameSettings _gameSettings;

    public Light Light => sunLight;

    public LightShadows Shadows
    {
        get => sunLight.shadows;
        set => sunLight.shadows = value;
    }

    /// <summary>
    /// Sun yaw advances 15 degrees per game hour. 60 is the peak pitch of the sun arc at the
    /// highest-sun hour. The moon pose is a fixed pitch of 60 with zero yaw.
    /// </summary>
    private float yAngleChange = 15;
    private float xHighestValue = 60;
    private readonly Vector3 _moonRotationDefault = new (60, 0, 0);

    private readonly Vector2 _timeRangeForSunrise = new (0, 0.25f);
    private readonly Vector2 _timeRangeForSunset = new (0.75f, 1f);
    /// <summary>
    /// The transition windows are the half hour before sunset and the half hour before sunrise; for
    /// example, sunset 20 gives 19.5 to 20.
    /// </summary>
    private float DayEndTransitionHour => _sunsetHour - 0.5f;
    private float NightEndTransitionHour => _sunriseHour - 0.5f;

    private ParticleSystem _particleSystemGodRay;
    private float _maxShadowsStrength;
    private bool _goodRayShouldBeActive;
    private bool _mapConfigInstanceGodRay;
    /// <summary>
    /// Set by IsHourInTransitionTime and read by GetTransitionStep and HandleTransition, so those
    /// depend on that call running first each frame.
    /// </summary>
    private TimesOfDayContainer.TimeOfDay _nextTimeOfDay;
    /// <summary>
    /// Fractions of an hour used to split the rotation handovers around sunrise and sunset.
    /// </summary>
    private const float ThreeQuartersOfTransition = 0.75f;
    private const float QuarterOfTransition = 0.25f;
    
    private const string _xOffsetName = "_OffsetX";
    private const string _yOffsetName = "_OffsetY";
    private const string _cloudSizeName = "_CloudsSize";
    /// <summary>
    /// Cloud speed is divided by this, so a speed of 20 yields a unit vector before the correction
    /// below.
    /// </summary>
    private const float _maxCloudsSpeed = 20;
    /// <summary>
    /// Subtracted from the cloud x velocity regardless of speed or direction.
    /// </summary>
    private const float _cloudsVelocityCorrectionDueToSunMovement = 0.25f;
    private Material _cloudsMaterial;
    private Vector2 _cloudsSpeed;
    private Vector2 _cloudsPosition;

    private float _sunriseHour;
    private float _highestSunPosHour;
    private float _sunsetHour;
    /// <summary>
    /// The shadow strength a transition fades toward or from; it is set only through
    /// SetNextShadows.
    /// </summary>
    private float _targetShadowStrength;
    
    private WeatherController _weatherController;

    /// <summary>
    /// Handle of the running snow fade; while it is non-null, a second fade cannot start.
    /// </summary>
    private Coroutine _changeSunLightFilterToSnowCoroutine;
    
    /// <summary>
    /// Sets the target shadows strength. Usually, used for setting next strength before transition
    /// </summary>
    /// <param name="shadowStrength">takes values from 0 to 1.</param>
    public void SetNextShadows(float shadowStrength)
    {
        // Scaled by the time-of-day container's maximum: for example, a maximum of 0.8 and an
        // input of 0.5 give 0.4. The maximum is read in OnStart, so calls made earlier produce 0.
        _targetShadowStrength = _maxShadowsStrength * shadowStrength;
    }

    /// <summary>
    /// Sets shadows without transition
    /// </summary>
    public void SetCurrentShadows(float shadowStrength)
    {
        // Applies at once, but HandleTransition overwrites it during the next transition window.
        sunLight.shadowStrength = _maxShadowsStrength * shadowStrength;
    }
    
    public void SetCloudsCoverage(float coverage)
    {
        _cloudsMaterial.SetFloat(_cloudSizeName, coverage);
    }

    /// <summary>
    /// Direction is in degrees, with sine for x and cosine for y, so 0 moves along +y and 90 along
    /// +x. For example, speed 10 at 90 degrees gives (0.5, 0), which the correction turns into
    /// (0.25, 0).
    /// </summary>
    public void SetCloudsMovement(float cloudsSpeed, float direction)
    {
        _cloudsSpeed.x = Mathf.Sin(Mathf.Deg2Rad * direction);
        _cloudsSpeed.y = Mathf.Cos(Mathf.Deg2Rad * direction);

        _cloudsSpeed *= cloudsSpeed / _maxCloudsSpeed;
        _cloudsSpeed.x -= _cloudsVelocityCorrectionDueToSunMovement;
    }
    
    /// <summary>
    /// Plays or stops the god ray particles directly, regardless of the config flag or the moon
    /// check in GodraysUpdate.
    /// </summary>
    public void SwitchGodRays(bool on)
    {
        if (on)
        {
            _particleSystemGodRay.Play();
        }
        else
        {
            _particleSystemGodRay.Stop();
        }
    }

    /// <summary>
    /// Renderer.material hands back this renderer's own material instance, so the offsets and size
    /// written later affect only these clouds. The clouds object is hidden when cloud shadows are
    /// off in the game settings.
    /// </summary>
    [Inject]
    internal void Init(
        TimeController timerController,
        TimeChangerController timeChanger,
        WeatherController weatherController)
    {
        _timer = timerController;
        _weatherController = weatherController;
        _timeChanger = timeChanger;
        _cloudsMaterial = clouds.material;
        _gameSettings = GameSettings.Instance;
        clouds.gameObject.SetActive(_gameSettings.CloudsShadows);
    }

    private void Start()
    {
        OnStart();
    }

    /// <summary>
    /// The color array must exist before UpdateSunHours fills it. The maximum shadow strength is
    /// read before UpdateLightSettingsInstant uses it.
    /// </summary>
    private void OnStart()
    {
        _hour = TimeController.Hour;
        lightColorTemperatures = new LightColor[6];
        UpdateSunHours(TimeController.SunriseHour, TimeController.HighestSunPositionHour, TimeController.SunsetHour);
        InitSfx();
        TimeController.OnTimeOfDayChanged += GodraysUpdate;
        _timer.OnHourChangedManually += UpdateLightSettingsInstant;
        _timer.OnSunHoursUpdate += UpdateSunHours;
        _weatherController.OnSnowValueChanged += CheckIsSnowingAtNight;
        
        _maxShadowsStrength = _timer.TimesOfDayContainer.MaxShadowsStrength;

        UpdateLightSettingsInstant();
        GodraysUpdate(_timer.ActiveTimeOfDay);

        _particleSystemGodRay = godRay.GetComponentInChildren<ParticleSystem>();
    }
    
    /// <summary>
    /// Called at start and whenever the timer reports new sun hours; the temperature keys are
    /// rebuilt each time.
    /// </summary>
    private void UpdateSunHours(float sunriseHour, float highestSunPosHour, float sunsetHour)
    {
        _sunriseHour = sunriseHour;
        _highestSunPosHour = highestSunPosHour;
        _sunsetHour = sunsetHour;
        
        UpdateLightColors();
    }

    /// <summary>
    /// With sunrise 6, highest sun 13 and sunset 20, the keys sit at 5 (8500 K), 6 (3300 K), 11
    /// (6000 K), 13 (6500 K), 20 (3000 K) and 21 (8500 K). HandleLightTemperature interpolates
    /// between neighbouring keys.
    /// </summary>
    private void UpdateLightColors()
    {
        lightColorTemperatures[0] = new LightColor(_sunriseHour - 1, 8500f);
        lightColorTemperatures[1] = new LightColor(_sunriseHour, 3300f);
        lightColorTemperatures[2] = new LightColor(_highestSunPosHour - 2, 6000f);
        lightColorTemperatures[3] = new LightColor(_highestSunPosHour, 6500f);
        lightColorTemperatures[4] = new LightColor(_sunsetHour, 3000f);
        lightColorTemperatures[5] = new LightColor(_sunsetHour + 1, 8500f);
    }
    
    /// <summary>
    /// When config enables god rays, they follow the sun rotation and the active camera position.
    /// Outside play mode, or before the timer is injected, only the rotation and transition pass
    /// runs, using the last stored hour.
    /// </summary>
    private void Update()
    {
        if (_mapConfigInstanceGodRay)
        {
            godRay.transform.rotation = sunLight.transform.rotation;
            godRay.transform.position = GameCamera.Active.transform.position;
        }

        if (Application.isPlaying && _timer != null)
        {
            _hour = TimeController.Hour;
            UpdateLighting(_hour);
            UpdateClouds();
            HandleLightTemperature(_hour);
            return;
        }

        UpdateLighting(_hour);
    }

    private void OnDestroy()
    {
        TimeController.OnTimeOfDayChanged -= GodraysUpdate;
        _timer.OnHourChangedManually -= UpdateLightSettingsInstant;
        _timer.OnSunHoursUpdate -= UpdateSunHours;
        _weatherController.OnSnowValueChanged -= CheckIsSnowingAtNight;
    }

    /// <summary>
    /// Each frame the offset advances by speed × game speed multiplier / 10000, and each axis wraps
    /// into 0..1 by jumping to the opposite edge; for example, x = 1.00002 becomes 0. With only the
    /// default correction, x drifts by -0.000025 per frame at multiplier 1.
    /// </summary>
    private void UpdateClouds()
    {
        if (!_gameSettings.CloudsShadows)
            return;
        
        Vector2 _cloudsMovementDelta = _cloudsSpeed * TimeController.SpeedMultiplier;
        _cloudsPosition+= _cloudsMovementDelta / 10000f;

        _cloudsPosition.x = _cloudsPosition.x > 1 ? 0 : _cloudsPosition.x;
        _cloudsPosition.x = _cloudsPosition.x < 0 ? 1 : _cloudsPosition.x;
        _cloudsPosition.y = _cloudsPosition.y > 1 ? 0 : _cloudsPosition.y;
        _cloudsPosition.y = _cloudsPosition.y < 0 ? 1 : _cloudsPosition.y;
        _cloudsMaterial.SetFloat(_xOffsetName, _cloudsPosition.x);
        _cloudsMaterial.SetFloat(_yOffsetName, _cloudsPosition.y);
    }

    private Vector2 DegreeToVector2(float degree)
    {
        // Converts an angle into the unit vector (cos, sin).
        return RadianToVector2(degree * Mathf.Deg2Rad);
    }

    private Vector2 RadianToVector2(float radian)
    {
        return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
    }

    /// <summary>
    /// Snaps the light to the plain day or night state without blending. With sunrise 6 and sunset
    /// 20, hours 6 to 19.5 get the day sun intensity and full shadows. Any other hour gets the
    /// night moon intensity and no shadows.
    /// </summary>
    private void UpdateLightSettingsInstant()
    {
       _hour = TimeController.Hour;
       if (_hour >= _sunriseHour && _hour <= DayEndTransitionHour)
       {
           SetSunIntensity(_timer.DayTypeOfDay.sunIntensity);
           SetShadowsStrength(_maxShadowsStrength);
               
           return;
       }
       
       SetSunIntensity(_timer.NightTypeOfDay.moonIntensity);
       SetShadowsStrength(0);
    }

    private void SetShadowsStrength(float shadowsStrength)
    {
        sunLight.shadowStrength = shadowsStrength;
    }

    private void InitSfx()
    {
        // The SFX config's showGodRays flag decides whether the god ray object is active at all;
        // Update and GodraysUpdate check the same flag.
        var mapConfigInstance = JutsuGamesConfig.Runtime.Configs.GetConfig<SFXConfig>();
        _mapConfigInstanceGodRay = mapConfigInstance.showGodRays;
        godRay.gameObject.SetActive(_mapConfigInstanceGodRay);

        if (_particleSystemGodRay != null && _mapConfigInstanceGodRay)
        {
            _particleSystemGodRay.Play();
        }
    }

    /// <summary>
    /// Rotation is set on every call. Intensity, shadows and filter color change only within a
    /// transition window, and IsHourInTransitionTime must run before HandleTransition because it
    /// picks the next time of day.
    /// </summary>
    private void UpdateLighting(float hourValue)
    {
        if (sunLight == null)
            return;
        
        SetRotation(hourValue);

        if (IsHourInTransitionTime(hourValue))
        {
            HandleTransition(hourValue);
        }
    }

    /// <summary>
    /// Picks one of seven bands by hour; with sunrise 6, highest sun 13 and sunset 20: up to 5.5,
    /// the moon pose; 5.5 to 5.75, the moon pose blends into pitch 15; 5.75 to 6, pitch holds at 15
    /// while yaw follows the hour; 6 to 13, pitch climbs from 15 to 60; 13 to 20.25, the parabola;
    /// 20.25 to 20.75, a blend back to the moon pose; later hours, the moon pose.
    /// </summary>
    private void SetRotation(float hourValue)
    {
        if (hourValue <= NightEndTransitionHour)
        {
            SetLightRotation(sunLight, _moonRotationDefault.x, _moonRotationDefault.y);
        }
        else if (hourValue <= NightEndTransitionHour + QuarterOfTransition)
        {
            // Anticipate sunrise while moon still on the sky, so there will be a clear transition between moon and sun rotations
            float moonToSunStep = (hourValue - NightEndTransitionHour) / (NightEndTransitionHour + QuarterOfTransition - NightEndTransitionHour);
            
            // The step's denominator reduces to 0.25 hours, so hour 5.625 gives step 0.5 and pitch
            // 37.5. Yaw moves from 0 toward the parabola's yaw at the band end, which is -113.75
            // for these hours.
            float newXRotation = (15 - _moonRotationDefault.x) * moonToSunStep + _moonRotationDefault.x;

            float yRotation = (GetLightRotation(NightEndTransitionHour + QuarterOfTransition).y - _moonRotationDefault.y) * moonToSunStep + _moonRotationDefault.y;
            
            SetLightRotation(sunLight, newXRotation, yRotation);
        }
        else if (hourValue <= _sunriseHour)
        {
            Vector2 lightRot = GetLightRotation(hourValue);
            SetLightRotation(sunLight, 15, lightRot.y); 
        }
        else if (hourValue <= _highestSunPosHour)
        {
            // A linear climb from pitch 15 at sunrise to 60 at the highest-sun hour; for example,
            // hour 9.5 is step 0.5 and pitch 37.5. Yaw still comes from the hour.
            float step = (hourValue - _sunriseHour) / (_highestSunPosHour - _sunriseHour);
            Vector2 lightRot = GetLightRotation(hourValue);
            float newXRotation = 45 * step + 15;
            SetLightRotation(sunLight, newXRotation, lightRot.y);
        }
        else if (hourValue <= _sunsetHour + QuarterOfTransition)
        {
            Vector2 lightRot = GetLightRotation(hourValue);
            SetLightRotation(sunLight, lightRot.x, lightRot.y);
        }
        else if (hourValue <= _sunsetHour + ThreeQuartersOfTransition)
        {
            Vector2 lightRot = GetLightRotation(hourValue);
            
            // Anticipate moon rising, so there will be a clear transition between sun and moon rotations
            float moonRiseStep = (hourValue - (_sunsetHour + QuarterOfTransition)) / (_sunsetHour + ThreeQuartersOfTransition - (_sunsetHour + QuarterOfTransition));

            // This step spans 0.5 hours, so hour 20.5 is halfway from the parabola's pitch and yaw
            // to the moon pose.
            float newSunXRotation = (_moonRotationDefault.x - lightRot.x) * moonRiseStep + lightRot.x;
            float newSunYRotation = (_moonRotationDefault.y - lightRot.y) * moonRiseStep + lightRot.y;
            
            SetLightRotation(sunLight, newSunXRotation, newSunYRotation);
        }
        else
        {
            SetLightRotation(sunLight, _moonRotationDefault.x, _moonRotationDefault.y);
        }
    }

    /// <summary>
    /// Into night, shadows fade linearly from the target to zero, and intensity moves from the
    /// active sun intensity to the night moon intensity. Into day, shadows stay untouched until
    /// halfway, then rise from zero (step 0.75 gives half the target). Intensity moves from the
    /// active moon intensity to the day sun intensity.
    /// </summary>
    private void HandleTransition(float hourValue)
    {
        var transitionStep = GetTransitionStep(hourValue);
        var transitionIntoNight = _nextTimeOfDay == _timer.NightTypeOfDay;

        if (transitionIntoNight)
        {
            sunLight.shadowStrength = (1 - transitionStep) * _targetShadowStrength;
            SetSunIntensityByTransitionStep(transitionStep, new Vector2(0, 1), _timer.ActiveTimeOfDay.sunIntensity,
                _nextTimeOfDay.moonIntensity);
        }
        else
        {
            if (transitionStep > 0.5f)
            {
                sunLight.shadowStrength = _targetShadowStrength * (2 * transitionStep - 1);
            }

            SetSunIntensityByTransitionStep(transitionStep, new Vector2(0f, 1f), _timer.ActiveTimeOfDay.moonIntensity,
                _nextTimeOfDay.sunIntensity);
        }

        HandleLightFilterColor(transitionIntoNight, transitionStep);
    }

    /// <summary>
    /// Snow takes precedence over a megastorm. Snow tints toward the winter color into night and
    /// back to white into day. A megastorm blends from its color to white into night and from white
    /// to its color into day. With neither, a light still exactly at the megastorm color is blended
    /// back to white.
    /// </summary>
    private void HandleLightFilterColor(bool transitionIntoNight, float transitionStep)
    {
        if (_weatherController.IsSnow)
        {
            if (transitionIntoNight)
            {
                LerpSunLightFilterToSnowColor(transitionStep);
                return;
            }

            SetSunLightColor(Color.Lerp(winterNightLightFilterColor, _defaultLightFilterColor, transitionStep));
            return;
        }

        if (_weatherController.CurrentWeather != null && _weatherController.CurrentWeather.IsMegaStorm())
        {
            SetSunLightColor(transitionIntoNight
                ? Color.Lerp(megaStormLightFilterColor, _defaultLightFilterColor, transitionStep)
                : Color.Lerp(_defaultLightFilterColor, megaStormLightFilterColor, transitionStep));
            return;
        }
        
        if (sunLight.color == megaStormLightFilterColor)
        {
            SetSunLightColor(Color.Lerp(megaStormLightFilterColor, _defaultLightFilterColor, transitionStep));
        }
    }

    private void LerpSunLightFilterToSnowColor(float transitionStep)
    {
        SetSunLightColor(Color.Lerp(_defaultLightFilterColor, winterNightLightFilterColor, transitionStep));
    }

    private void SetSunLightColor(Color targetColor)
    {
        sunLight.color = targetColor;
    }
    
    /// <summary>
    /// Linear interpolation over timeRange. With the (0, 1) range always passed here, it reduces to
    /// current + (target - current) × step; for example, 1 to 0.2 at step 0.25 gives 0.8.
    /// </summary>
    private void SetSunIntensityByTransitionStep(float transitionStep, Vector2 timeRange, float currentIntensity, float targetIntensity)
    {
        float intensityByStep =
            (targetIntensity - currentIntensity) / (timeRange.y - timeRange.x);
        SetSunIntensity(intensityByStep * (transitionStep - timeRange.x) + currentIntensity);
    }

    private void SetSunIntensity(float intensity)
    {
        sunLight.intensity = intensity;
    }

    /// <summary>
    /// The argument is not read; the decision uses the active time of day. God rays play only when
    /// its moon intensity is zero or below, config enables them and the particle system has been
    /// found.
    /// </summary>
    private void GodraysUpdate(TimesOfDayContainer.TimeOfDay timeOfDay)
    {
        _goodRayShouldBeActive = _timer.ActiveTimeOfDay.moonIntensity <= 0;

        if (_particleSystemGodRay != null && _mapConfigInstanceGodRay)
        {
            if (_goodRayShouldBeActive && !_particleSystemGodRay.isPlaying)
            {
                _particleSystemGodRay.Play();
            }
            else if (!_goodRayShouldBeActive && _particleSystemGodRay.isPlaying)
            {
                _particleSystemGodRay.Stop();
            }
        }
    }

    /// <summary>
    /// Sun pitch is a downward parabola that peaks at xHighestValue at the highest-sun hour and
    /// reaches zero half an hour before sunrise. With sunrise 6 and highest sun 13, the curvature
    /// is 60 / 7.5² ≈ 1.067, so hour 20 gives a pitch near 7.7. Yaw is hour × 15 - 200: -5 at 13
    /// and 100 at 20.
    /// </summary>
    private Vector2 GetLightRotation(float hourValue)
    {
        float steep = xHighestValue / ((NightEndTransitionHour - _highestSunPosHour) * (NightEndTransitionHour - _highestSunPosHour));
        float difference = hourValue - _highestSunPosHour;
        float xRot = - steep * difference * difference + xHighestValue;

        float yRot = hourValue * yAngleChange - 200;

        return new Vector2(xRot, yRot);
    }
    
    private void SetLightRotation(Light lightComponent, float xRot, float yRot)
    {
        lightComponent.transform.localRotation = Quaternion.Euler(new Vector3(xRot, yRot, 0f));
    }
    
    /// <summary>
    /// Progress from 0 to 1 through the active half-hour window; for example, sunset 20 and hour
    /// 19.75 give 0.5. Values within 0.01 of 1 snap to 1. The result is 0 when the next time of day
    /// matches neither day nor night.
    /// </summary>
    private float GetTransitionStep(float currentHour)
    {
        var result = 0f;

        if (_nextTimeOfDay == _timer.DayTypeOfDay)
        {
            result = (currentHour - NightEndTransitionHour) / (_sunriseHour - NightEndTransitionHour);
        }
        else if (_nextTimeOfDay == _timer.NightTypeOfDay)
        {
            result = (currentHour - DayEndTransitionHour) / (_sunsetHour - DayEndTransitionHour); 
        }

        if (Math.Abs(result - 1) < 0.01f)
            result = 1;

        return result;
    }

    /// <summary>
    /// Both windows include their ends. As a side effect, this records which time of day the light
    /// is heading into.
    /// </summary>
    private bool IsHourInTransitionTime(float currentHour)
    {
        if (currentHour >= NightEndTransitionHour && currentHour <= _sunriseHour)
        {
            _nextTimeOfDay = _timer.DayTypeOfDay;
            return true;
        }

        if (currentHour >= DayEndTransitionHour && currentHour <= _sunsetHour)
        {
            _nextTimeOfDay = _timer.NightTypeOfDay;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Interpolates between the key at or after the hour and the key before it, wrapping from the
    /// first key to the last. Hour 12, between keys 11 (6000 K) and 13 (6500 K), gives 6250 K. Past
    /// the last key or before the first, the later key's hour is not greater, so the slope is 0 and
    /// 8500 K holds, as at hour 23 or hour 2.
    /// </summary>
    private void HandleLightTemperature(float hourValue)
    {
        var higherOrEqualColorIdx = GetHigherOrEqualColorIdx(hourValue);
        int lowerColorIdx;
    
        if (higherOrEqualColorIdx == 0)
        {
            lowerColorIdx = lightColorTemperatures.Length - 1;
        }
        else
        {
            lowerColorIdx = higherOrEqualColorIdx - 1;
        }
    
        var higherOrEqualLightColor = lightColorTemperatures[higherOrEqualColorIdx];
        var lowerLightColor = lightColorTemperatures[lowerColorIdx];
        
        float steep = 0;
        if (higherOrEqualLightColor.Hour > lowerLightColor.Hour)
        {
            steep = (higherOrEqualLightColor.Temperature - lowerLightColor.Temperature) / (higherOrEqualLightColor.Hour - lowerLightColor.Hour);
        }
        
        float targetTemperature = steep * (hourValue - lowerLightColor.Hour) + lowerLightColor.Temperature;

        SetSunColorTemperature(targetTemperature);
    }

    /// <summary>
    /// In winter, temperatures at or outside the two thresholds are skipped and the light keeps its
    /// previous value. With the defaults, only values strictly between 4400 K and 6500 K are
    /// applied, so midnight's 8500 K is never written.
    /// </summary>
    private void SetSunColorTemperature(float targetTemperature)
    {
        if (_weatherController.IsWinter && (targetTemperature <= winterSunriseAndSunsetColorTemperatureThreshold ||
            targetTemperature >= winterNightColorTemperatureThreshold))
        {
            return;
        }

        sunLight.colorTemperature = targetTemperature;
    }

    /// <summary>
    /// Returns the index of a key within 0.001 hours of the hour; otherwise, the key with the
    /// smallest hour above it; otherwise 0.
    /// </summary>
    private int GetHigherOrEqualColorIdx(float hour)
    {
        var higherOrEqualColorIdx = 0;
        float closestTo = float.MaxValue;
    
        for (int i = 0; i < lightColorTemperatures.Length; i++)
        {
            var colorHour = lightColorTemperatures[i].Hour;
            
            if (Math.Abs(colorHour - hour) < 0.001f)
            {
                higherOrEqualColorIdx = i;
                break;
            }
            
            if (colorHour > hour)
            {
                var difference = colorHour - hour;

                if (difference < closestTo)
                {
                    closestTo = difference;
                    higherOrEqualColorIdx = i;
                }
            }
        }
    
        return higherOrEqualColorIdx;
    }

    /// <summary>
    /// Starts the snow fade only when it is snowing at night, the light is not already at the
    /// winter tint and no fade is running.
    /// </summary>
    private void CheckIsSnowingAtNight(float snowValue)
    {
        if (_weatherController.IsSnow && TimeController.IsNight() && sunLight.color != winterNightLightFilterColor &&
            _changeSunLightFilterToSnowCoroutine == null)
        {
            _changeSunLightFilterToSnowCoroutine = StartCoroutine(ChangeSunLightFilterToSnow());
        }
    }

    /// <summary>
    /// Fades from white to the winter tint over 50 units of gameplay time, then forces the full
    /// tint. It then clears the handle, so a later snow change can start another fade.
    /// </summary>
    private IEnumerator ChangeSunLightFilterToSnow()
    {
        var time = 0f;
        var changeTime = 50f;
        
        while (time < changeTime)
        {
            LerpSunLightFilterToSnowColor(time / changeTime);
            time += TimeController.GameplayDeltaTime;
            yield return null;
        }

        LerpSunLightFilterToSnowColor(1);
        
        _changeSunLightFilterToSnowCoroutine = null;
    }
}
