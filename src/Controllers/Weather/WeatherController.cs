/*
 * Runs the map's weather. It keeps a forecast of alternating day and night WeatherState entries,
 * built twelve days at a time either from a scripted forecast or by averaging hourly map weather
 * data, and moves entries into a history list as days pass. Sunrise and sunset start gradual
 * coroutine transitions that lerp precipitation, clouds, wind, frost, grass, snow cover and
 * wetness over configured gameplay-second durations; time jumps and loading call
 * SetWeatherImmediately, which snaps every value at once. Results reach the world through shader
 * globals, the light controller, the rain, snow and thunder controllers, the fog of war and the
 * vegetation engine's global alpha. A separate forecast economy turns accumulated points into
 * developed forecast entries. Inject hooks time and map events, Start adds day-change and camera
 * hooks and resets the economy, and the forecast is first built when the map raises OnGenerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Audio;
using Cameras;
using Controllers.Time;
using MapEssentials;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Generators.Weather;
using Serialization;
using Sirenix.OdinInspector;
using TheVegetationEngine;
using UnityEngine;
using Zenject;

namespace Controllers.Weather
{
    public class WeatherController : MonoBehaviour, ISerializableType
    {
        /// <summary>
        /// Read only when the generation method is Scripted, and only for day indices below
        /// dailyWeather.Count; later days fall back to generated map data.
        /// </summary>
        [SerializeField] private WeatherForecast scriptedWeatherForecast;
        [SerializeField] private PrecipitationController rain;
        [SerializeField] private ThundersController thunders;
        [SerializeField] private PrecipitationController snow;

        [SerializeField] private TVEGlobalControl vegetationEngineGlobalControl;
        /// <summary>
        /// Season position on a 0–3 scale produced by Season2Parameter (Summer 0, Autumn 1, Winter
        /// 2, Spring 3). IsWinter is true strictly between 1 and 3, and SetSeasonValue drives the
        /// vegetation alpha only for values in 1–3.
        /// </summary>
        [SerializeField, Range(0, 3)] private float seasonValue;
        [SerializeField, Range(0, 1)] private float snowValue;
        [SerializeField, Range(0, 1)] private float wetValue;
        /// <summary>
        /// Cloud cover as a percentage; SetCoverageValue divides it by 100 before passing it to the
        /// light controller.
        /// </summary>
        [SerializeField, Range(0, 100)] private float coverageValue;
        /// <summary>
        /// Raw wind strength; the shader receives it divided by _maxWindStrength, so 15 becomes
        /// 0.5.
        /// </summary>
        [SerializeField, Range(0, 20)] private float windStrengthValue;
        [SerializeField, Range(0, 360)] private float windDirectionValue;
        [SerializeField, Range(0, 1)] private float shadowsStrengthValue;
        [SerializeField, Range(0, 1)] private float frostValue;
        [SerializeField, Range(0, 1)] private float grassValue;
        [Inject] private FogOfWarController _fogOfWarController;

        /// <summary>
        /// Shader property IDs are resolved once per instance so every later SetGlobalFloat call
        /// skips the string lookup.
        /// </summary>
        private readonly int _seasonId = Shader.PropertyToID("Season");
        private readonly int _wetId = Shader.PropertyToID("Wet");
        /// <summary>
        /// The "Snow" global holds snow cover on the ground; SetSnowValue is the only writer after
        /// Inject.
        /// </summary>
        private readonly int _iceSheetId = Shader.PropertyToID("Snow");
        private readonly int _windStrengthId = Shader.PropertyToID("WindStrength");
        private readonly int _windRotationId = Shader.PropertyToID("WindRotation");
        private readonly int _frostId = Shader.PropertyToID("Frost");
        private readonly int _grassId = Shader.PropertyToID("Grass");
        /// <summary>
        /// Receives the 0–100 ping-pong value that Update advances each frame.
        /// </summary>
        private readonly int _treesWindId = Shader.PropertyToID("TreesWindTime");

        private SignalBus _signalBus;
        private WeatherState _currentWeather;
        /// <summary>
        /// Index 0 is the current day's daytime entry, index 1 that day's night, index 2 the next
        /// day's daytime, and so on. GenerateYearForecast appends 24 entries per call, and Sunset,
        /// Sunrise and the icon lookup all index into this layout.
        /// </summary>
        private List<WeatherState> _weatherForecast;
        /// <summary>
        /// Receives the day/night pairs removed from the front of the forecast. UpdateForecast
        /// moves pairs from its end back to the front of the forecast when the day goes backwards.
        /// </summary>
        private List<WeatherState> _weatherHistory;
        private TimeController _timeController;
        private TimeChangerController _timeChangerController;
        private Map _map;
        private LightController _lightController;
        private WeatherConfig.WeatherType _weatherType;
        private MapOperator.Runtime.Generators.Weather.Weather _weatherData;
        private WeatherConfig _weatherConfig;
        private BiomesController _biomesController;
        private ForecastAnalyser _forecastAnalyser;

        /// <summary>
        /// The TimeController.Day the forecast's first pair belongs to. UpdateForecast sets it to
        /// the previous day when the clock is before sunrise.
        /// </summary>
        private int _currentDay;

        /// <summary>
        /// The three durations come from the config in gameplay seconds and are compared against
        /// time summed from TimeController.GameplayDeltaTime inside the coroutines.
        /// </summary>
        private float _weatherChangeTime;
        private float _waterFreezingTime;
        private float _grassChangeTime;
        private DateTime _startingDate;
        private bool _showDebugLogs;

        /// <summary>
        /// Both flags are set at the start of each ChangeLandAppearance run and keep their value
        /// after it finishes.
        /// </summary>
        private bool _isCreatingIceSheet;
        private bool _idMeltingIceSheet;

        private float _rainThreshold4Lightning;
        private float _minPrecipitation;
        
        public event Action<float> OnTemperatureChange;
        public event Action<float> SeasonValueChanged;
        public event Action<WeatherState> OnWeatherChanged;
        public event Action<WeatherState> OnWeatherChangedImmediately;
        public event Action<float> OnForecastUpdated;
        public event Action OnCurrentForecastChanged;

        public WeatherState CurrentWeather => _currentWeather;
        /// <summary>
        /// For example, 1.5 counts as winter but 1.0 and 3.0 do not.
        /// </summary>
        public bool IsWinter => seasonValue > 1f && seasonValue < 3f;
        public bool IsCreatingIceSheet => _isCreatingIceSheet;
        public bool IsMeltingIceSheet => _idMeltingIceSheet;
        /// <summary>
        /// Rounds seasonValue + 1 and casts the integer to Season, so the enum's numeric values
        /// decide the result; seasonValue 1.6 gives 3.
        /// </summary>
        public Season CurrentSeason => (Season) Mathf.RoundToInt(seasonValue + 1);
        public List<WeatherState> Forecast => _weatherForecast;
        public List<WeatherState> History => _weatherHistory;
        public int DevelopedForecastEntries => _developedForecastEntries;
        public int ScientistsNumber => _scientistsNumber;
        public float ForecastPoints => _forecastPoints;
        public float CurrentForecastCost => _currentForecastCost;
        /// <summary>
        /// True once the economy index (entries + 1) / 2 reaches the number of economy entries;
        /// with 3 entries, 5 developed entries gives 3 and is full, while 4 gives 2 and is not.
        /// </summary>
        public bool IsForecastFull => (_developedForecastEntries + 1) / 2 >= _weatherConfig.weatherForecastEconomy.Count;
        public bool IsSnow => snowValue > 0;
        /// <summary>
        /// Static and rewritten in every Update from the current weather, so all readers see the
        /// last instance's values.
        /// </summary>
        public static bool IsFrost { get; private set; }
        public static bool IsInfectedTimeToHide { get; private set; }
        
        /// <summary>
        /// Shader globals are reset before the Disabled check, so the shaders get defined wetness,
        /// snow, wind, frost and grass values even when weather is off.
        /// </summary>
        [Inject]
        public void Inject(TimeController timeController, Map map, LightController lightController,
            WeatherConfig weatherConfig, TimeChangerController timeChangerController, SoundEffectsHandler soundEffectsHandler,
            SignalBus signalBus, BiomesController biomesController)
        {
            _weatherType = weatherConfig.weatherGenerationMethod;
            _weatherConfig = weatherConfig;
            _forecastAnalyser = new ForecastAnalyser(weatherConfig);

            InjectSignalBus(signalBus);
            Shader.SetGlobalFloat(_wetId, 0);
            Shader.SetGlobalFloat(_iceSheetId, 0);
            Shader.SetGlobalFloat(_windStrengthId, 0);
            Shader.SetGlobalFloat(_windRotationId, 0);
            Shader.SetGlobalFloat(_frostId, 0);
            // Grass 1 means full-length grass; snowy weather lerps it toward 0.
            Shader.SetGlobalFloat(_grassId, 1);

            // With weather generation Disabled only the shader globals and save signal are set
            // up; no time, map or precipitation hooks are made, and Start and OnDestroy return
            // early to match.
            if (_weatherType == WeatherConfig.WeatherType.Disabled) return;
            _timeController = timeController;
            _timeChangerController = timeChangerController;
            _timeChangerController.OnTimeSpeedChange += ChangeWeatherSpeed;
            _map = map;
            _biomesController = biomesController;
            _lightController = lightController;
            _timeController.AtSunrise += Sunrise;
            _timeController.AtSunset += Sunset;
            
            // These are stored before the map is generated because the coroutines and
            // InitializeWeather read them as soon as weather starts.
            _weatherChangeTime = weatherConfig.precipitationChangeTimeInGTS;
            _waterFreezingTime = weatherConfig.waterFreezingTimeInGTS;
            _grassChangeTime = weatherConfig.grassVanishingTimeInGTS;
            _rainThreshold4Lightning = weatherConfig.rainThreshold4Lightning;
            _minPrecipitation = weatherConfig.minPrecipitation;
            _precipitation2EmissionRatio = weatherConfig.precipitationToEmissionRatio;
            _landAppearanceChangeTime = weatherConfig.snowAndPuddlesTimeInGTS;
            _showDebugLogs = weatherConfig.enableDebugLogs;
            _weatherForecast = new List<WeatherState>();
            _weatherHistory = new List<WeatherState>();

            // The forecast and precipitation setup are deferred until the map exists, because they
            // need map.WeatherData.
            _map.OnGenerated += InitializeWeather;

            thunders.Init(soundEffectsHandler, weatherConfig.thunderTime, weatherConfig.maxThunderWaitTime, 
                weatherConfig.thunderDistanceThreshold);
        }

        /// <summary>
        /// Public so the save subscription can be made apart from Inject; every save signal then
        /// serializes this controller.
        /// </summary>
        public void InjectSignalBus(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<OnSaveSignal>(InitSerializedObjectInfo);
        }

        /// <summary>
        /// Runs only for enabled weather and resets the forecast economy: nothing developed, no
        /// points, and the first cost is economy entry 0's nightCost, matching what
        /// UpdateForecastCost gives for 0 developed entries.
        /// </summary>
        private void Start()
        {
            if (_weatherType == WeatherConfig.WeatherType.Disabled) return;
            _timeController.OnDayChanged += UpdateForecast;
            _timeController.OnHourChangedManually += HourChangedManually;
            // Rain and snow reposition themselves whenever the active camera's zoom changes.
            GameCamera.Active.OnZoomChange += rain.UpdatePosition;
            GameCamera.Active.OnZoomChange += snow.UpdatePosition;

            _treesWind = 0;
            _isTreeWindRising = true;
            _scientistsNumber = 0;
            SetDevelopedForecastEntries(0);
            _forecastPoints = 0;
            _currentForecastCost = _weatherConfig.weatherForecastEconomy[0].nightCost;
        }

        private void Update()
        {
            // _currentWeather stays null until InitializeWeather or Load sets it, and the static
            // flags are left unchanged until then.
            if (_currentWeather != null)
            {
                IsFrost = _currentWeather.temperature <= 0;
                // Zero offsets make the check cover exactly the span from sunrise to sunset.
                IsInfectedTimeToHide = InfectedTimeToHide(0, 0);
            }
            
            // A negative target means no season transition is running. Otherwise the season moves
            // by the rate SetTargetSeasonValue computed until it comes within SeasonEpsilon of the
            // target; the target is then reset to -1.
            if (_targetSeasonValue >= 0)
            {
                var value = seasonValue + _seasonChangePerGameplaySecond * TimeController.GameplayDeltaTime;
                SetSeasonValue(value);
                seasonValue = value;
                if (Mathf.Abs(_targetSeasonValue - seasonValue) < SeasonEpsilon)
                {
                    _targetSeasonValue = -1;
                }
            }

            // The tree wind value bounces between 0 and 100 at one unit per gameplay second, so a
            // full rise or fall takes 100 gameplay seconds.
            if (_treesWind >= 100f)
            {
                _treesWind = 100f;
                _isTreeWindRising = false;
            }
                
            if (_treesWind <= 0f)
            {
                _treesWind = 0f;
                _isTreeWindRising = true;
            }
            
            if (_isTreeWindRising)
            {
                _treesWind += TimeController.GameplayDeltaTime;
            }
            else
            {
                _treesWind -= TimeController.GameplayDeltaTime;
            }
            
            // While paused the shader keeps its last value and no new value is pushed.
            if (!TimeController.IsPaused)
            {
                Shader.SetGlobalFloat(_treesWindId, _treesWind);
            }
        }
        
        /// <summary>
        /// Each save signal gets a fresh snapshot built from this controller's public state.
        /// </summary>
        public void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            WeatherControllerSerialized serializedVersion = new WeatherControllerSerialized();
            serializedVersion.Serialize(this);
            saveSignal.SaveData.WeatherControllerSerialized = serializedVersion;
        }

        /// <summary>
        /// Separate from InjectSignalBus, so loading is hooked only when a caller asks for it;
        /// InjectSignalBus must have run first so _signalBus is set.
        /// </summary>
        public void SubscribeLoadSignal()
        {
            _signalBus.Subscribe<OnLoadSignal>(Load);
        }
        
        /// <summary>
        /// Economy values are restored even when no weather was saved. Current weather is applied
        /// with SetWeatherImmediately before the lists are replaced, and a save without a forecast
        /// list keeps the generated forecast and history.
        /// </summary>
        public void Load()
        {
            if (SaveHandler.SaveData.WeatherControllerSerialized == null) return;
            SetDevelopedForecastEntries(SaveHandler.SaveData.WeatherControllerSerialized.DevelopedForecastEntries);
            _forecastPoints = SaveHandler.SaveData.WeatherControllerSerialized.ForecastPoints;
            _currentForecastCost = SaveHandler.SaveData.WeatherControllerSerialized.CurrentForecastCost;
            if (SaveHandler.SaveData.WeatherControllerSerialized.CurrentWeather == null) return;
            
            SetCurrentWeather(LoadWeatherState(SaveHandler.SaveData.WeatherControllerSerialized.CurrentWeather));
            SetWeatherImmediately(_currentWeather);

            if (SaveHandler.SaveData.WeatherControllerSerialized.WeatherForecast == null) return;
            
            LoadWeatherStatesFromSave(SaveHandler.SaveData.WeatherControllerSerialized.WeatherForecast,
                _weatherForecast);
            LoadWeatherStatesFromSave(SaveHandler.SaveData.WeatherControllerSerialized.WeatherHistory,
                _weatherHistory);
        }

        /// <summary>
        /// -1 is the "no season transition" sentinel that Update checks.
        /// </summary>
        private float _targetSeasonValue;
        private float _seasonChangePerGameplaySecond;
        private float _precipitation2EmissionRatio;
        private float _landAppearanceChangeTime;

        /// <summary>
        /// _maxWetness is the wetness target for warm precipitation and also the floor of the
        /// shadow formula. _emptyIceSheet and _maxIceSheet double as plain 0 and 1 for frost,
        /// grass, lightning flags and the freezing point.
        /// </summary>
        private const float _maxWetness = 0.6f;
        private const float _maxIceSheet = 1f;
        private const float _emptyIceSheet = 0;
        private const float _maxPrecipitation = 10;
        private const float _maxWindStrength = 30;
        /// <summary>
        /// Used as the ice-sheet cutoff for IsIceSheet and the creating/melting flags, and also as
        /// one point on the vegetation alpha curve.
        /// </summary>
        private const float _iceSheetThreshold = 0.3f;
        private const float SeasonEpsilon = 0.001f;

        private float _treesWind;
        private bool _isTreeWindRising;
        private int _scientistsNumber;
        /// <summary>
        /// The number of forecast entries beyond index 0 that have been researched. Sunrise
        /// subtracts 2 because a day/night pair leaves the forecast.
        /// </summary>
        private int _developedForecastEntries;
        private float _forecastPoints;
        private float _currentForecastCost;
        public void AddScientist() => _scientistsNumber++;

        public void RemoveScientist() => _scientistsNumber--;

        /// <summary>
        /// Entry k of the forecast economy prices forecast index 2k as dayCost and 2k−1 as
        /// nightCost. With 1 developed entry the index is 1 and (1+1) is even, giving
        /// economy[1].dayCost; with 2 entries the index is 1 and 3 is odd, giving
        /// economy[1].nightCost.
        /// </summary>
        private void UpdateForecastCost()
        {
            if (GetForecastEcenomyIndex() >= _weatherConfig.weatherForecastEconomy.Count) return;
            
            var index = (_developedForecastEntries + 1) / 2;
            if (index < 0) return;
            
            var forecastEconomy = _weatherConfig.weatherForecastEconomy[index];
            
            // The int % float gives exactly 0 or 1, so the epsilon test just checks for an even
            // count.
            _currentForecastCost = (_developedForecastEntries + 1) % 2f < Mathf.Epsilon
                ? forecastEconomy.dayCost
                : forecastEconomy.nightCost;
        }

        /// <summary>
        /// Index into weatherForecastEconomy for the entry now being developed; with 0 or 1
        /// developed entries it is 0 and 1 respectively.
        /// </summary>
        private int GetForecastEcenomyIndex()
        {
            return (_developedForecastEntries + 1) / 2;
        }

        /// <summary>
        /// Once the economy is exhausted, progress is discarded and 0 is reported. At most one
        /// entry completes per call and any excess carries over: with cost 10, 8 points and
        /// progress 5, 3 points remain, one entry is added, and the next cost applies.
        /// </summary>
        public void AddForecastProgress(float progress)
        {
            if (GetForecastEcenomyIndex() >= _weatherConfig.weatherForecastEconomy.Count)
            {
                OnForecastUpdated?.Invoke(0);
                return;
            }

            _forecastPoints += progress;
            if (_forecastPoints >= _currentForecastCost)
            {
                _forecastPoints -= _currentForecastCost;
                SetDevelopedForecastEntries(_developedForecastEntries + 1);
                UpdateForecastCost();
                OnCurrentForecastChanged?.Invoke();
            }

            // Reports progress as a fraction of the new cost, e.g. 3 points against cost 12 gives
            // 0.25; a zero cost skips the event rather than dividing by zero.
            if (_currentForecastCost != 0)
                OnForecastUpdated?.Invoke(_forecastPoints / _currentForecastCost);
        }

        /// <summary>
        /// The entry being developed is at forecast index developed + 1, and odd indices are
        /// nights. The forecast must hold that index.
        /// </summary>
        public Sprite GetCurrentlyDevelopingForecastIcon()
        {
            var weather = _weatherForecast[_developedForecastEntries + 1];
            var icon = GetWeatherIconData(weather, (_developedForecastEntries + 1) % 2 > Mathf.Epsilon);
            return icon.weatherIcon;
        }

        /// <summary>
        /// Icons are tested in array order and the first match wins; the result is null if none
        /// matches. Clouds are classed by fraction: with heavy 0.8 and clear 0.2, clouds 50 gives
        /// 0.5 and so partiallyClouded. Each icon can match three ways: a fully clouded icon with
        /// the same night flag, ignoring full moon; a daytime icon with the same cloud type; or any
        /// icon with the same cloud type, night flag and full-moon flag. In all three, the rain,
        /// snow and storm flags must also match.
        /// </summary>
        public WeatherImagesContainer.WeatherIcon GetWeatherIconData(WeatherState weather, bool isNight)
        {
            for (int i = 0; i < _weatherConfig.weatherImagesContainer.weatherIcons.Length; i++)
            {
                var icon = _weatherConfig.weatherImagesContainer.weatherIcons[i];

                WeatherImagesContainer.CloudsType type;
                if (weather.clouds / 100 >= _weatherConfig.heavyCloudsThreshold)
                {
                    type = WeatherImagesContainer.CloudsType.fullyClouded;
                }
                else if (weather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                {
                    type = WeatherImagesContainer.CloudsType.partiallyClouded;
                }
                else
                {
                    type = WeatherImagesContainer.CloudsType.noClouds;
                }

                // Snow is counted only when precipitation exceeds the minimum and the temperature
                // is at or below zero; rain is compared as raining-but-not-storm, so storm icons
                // are matched on the storm flag alone.
                bool isSnowing = weather.precipitation > _minPrecipitation && weather.temperature <= 0;
                bool isStorm = weather.IsMegaStorm();

                if (icon.clouds == WeatherImagesContainer.CloudsType.fullyClouded && 
                    type == WeatherImagesContainer.CloudsType.fullyClouded &&
                                isNight == icon.night)
                {
                    if ((weather.IsRaining() && !isStorm) == icon.rain &&
                        isSnowing == icon.snow &&
                        isStorm == icon.storm)
                    {
                        return icon;
                    }
                }

                if (type == icon.clouds && 
                    !isNight && 
                    !icon.night)
                {
                    if ((weather.IsRaining() && !isStorm) == icon.rain &&
                        isSnowing == icon.snow &&
                        isStorm == icon.storm)
                    {
                        return icon;
                    }
                }

                if (type == icon.clouds &&
                    isNight == icon.night)
                {
                    if ((weather.IsRaining() && !isStorm) == icon.rain &&
                        isSnowing == icon.snow &&
                        isStorm == icon.storm &&
                        weather.isFullMoon == icon.isFullMoon)
                    {
                        return icon;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the committed ice-sheet value, which changes only at the end of
        /// ChangeLandAppearance or in SetWeatherImmediately, not during the lerp.
        /// </summary>
        public bool IsIceSheet()
        {
            return _currentIceSheet > _iceSheetThreshold;
        }

        /// <summary>
        /// The vegetation alpha mirrors around 2: 2.5 uses 4 − 2.5 = 1.5, the same alpha as 1.5.
        /// Values below 1 leave the alpha unchanged, and exactly 2 takes the first branch, which
        /// maps to alpha 0.
        /// </summary>
        public void SetSeasonValue(float value)
        {
            seasonValue = value;
            SeasonValueChanged?.Invoke(seasonValue);
            Shader.SetGlobalFloat(_seasonId, seasonValue);

            if (seasonValue is >= 1 and <= 2)
            {
                SetEmpiricalValueForVegetationEngineAlpha(seasonValue);
            }
            else if(seasonValue is >= 2 and <= 3)
            {
                SetEmpiricalValueForVegetationEngineAlpha(4 - seasonValue);
            }
        }

        /// <summary>
        /// Clears the target and fills it in place, so callers holding a reference to the list see
        /// the loaded entries.
        /// </summary>
        private void LoadWeatherStatesFromSave(List<WeatherStateSerialized> originList,
            List<WeatherState> targetList)
        {
            targetList.Clear();
            for (int i = 0; i < originList.Count; i++)
            {
                targetList.Add(LoadWeatherState(originList[i]));
            }
        }

        /// <summary>
        /// Builds a new WeatherState from the six saved fields; nothing else is restored.
        /// </summary>
        private WeatherState LoadWeatherState(WeatherStateSerialized oldWeatherState)
        {
            return new WeatherState()
            {
                clouds = oldWeatherState.Clouds,
                precipitation = oldWeatherState.Precipitation,
                temperature = oldWeatherState.Temperature,
                windDirection = oldWeatherState.WindDirection,
                windStrength = oldWeatherState.WindStrength,
                isFullMoon = oldWeatherState.IsFullMoon
            };
        }

        /// <summary>
        /// Piecewise linear curve over 1–2 through the points 1.0→1, 1.2→0.45, 1.3→0.44, 1.4→0.3,
        /// 1.5→0.295, 1.6→0.29, 1.7→0.16 and 1.8→0.02, with 0 beyond 1.8. For example, 1.1 gives
        /// Lerp(1, 0.45, 0.5) = 0.725.
        /// </summary>
        private void SetEmpiricalValueForVegetationEngineAlpha(float value)
        {
            if (value <= 1.2f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(1f, 0.45f, (value - 1f) / 0.2f));
            }
            else if (value <= 1.3f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(0.45f, 0.44f, (value - 1.2f) / 0.1f));
            }
            else if (value <= 1.4f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(0.44f, _iceSheetThreshold, (value - 1.3f) / 0.1f));
            }
            else if (value <= 1.5f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(_iceSheetThreshold, 0.295f, (value - 1.4f) / 0.1f));
            }
            else if (value <= 1.6f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(0.295f, 0.29f, (value - 1.5f) / 0.1f));
            }
            else if (value <= 1.7f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(0.29f, 0.16f, (value - 1.6f) / 0.1f));
            }
            else if (value <= 1.8f)
            {
                SetVegetationEngineGlobalAlpha(Mathf.Lerp(0.16f, 0.02f, (value - 1.7f) / 0.1f));
            }
            else
            {
                SetVegetationEngineGlobalAlpha(0);
            }
        }

        private void SetVegetationEngineGlobalAlpha(float value)
        {
            vegetationEngineGlobalControl.globalAlpha = value;
        }

        /// <summary>
        /// Snow cover feeds the fog of war, the "Snow" shader global and OnSnowValueChanged
        /// listeners together.
        /// </summary>
        private void SetSnowValue(float value)
        {
            snowValue = value;
            _fogOfWarController.UpdateFogForSnow(snowValue);
            Shader.SetGlobalFloat(_iceSheetId, snowValue);
            OnSnowValueChanged?.Invoke(value);
        }

        public event Action<float> OnSnowValueChanged; 

        private void SetWetValue(float value)
        {
            wetValue = value;
            Shader.SetGlobalFloat(_wetId, wetValue);
        }

        private void SetCoverageValue(float value)
        {
            coverageValue = value;
            _lightController.SetCloudsCoverage(value / 100);
        }

        /// <summary>
        /// The light controller receives the raw strength with the stored direction, and
        /// SetWindDirectionValue does the reverse, so calling both in either order leaves the
        /// clouds using both new values.
        /// </summary>
        private void SetWindStrengthValue(float windStrength)
        {
            windStrengthValue = windStrength;
            Shader.SetGlobalFloat(_windStrengthId, windStrength / _maxWindStrength);
            _lightController.SetCloudsMovement(windStrength, windDirectionValue);
        }

        private void SetWindDirectionValue(float windDirection)
        {
            windDirectionValue = windDirection;
            Shader.SetGlobalFloat(_windRotationId, windDirection);
            _lightController.SetCloudsMovement(windStrengthValue, windDirection);
        }

        /// <summary>
        /// Applies shadow strength at once, unlike SetNextShadows, which only stages the value.
        /// </summary>
        private void SetShadowsStrength(float value)
        {
            shadowsStrengthValue = value;
            _lightController.SetCurrentShadows(value);
        }

        private void SetFrost(float value)
        {
            frostValue = value;
            Shader.SetGlobalFloat(_frostId, value);
        }

        private void SetGrass(float value)
        {
            grassValue = value;
            Shader.SetGlobalFloat(_grassId, value);
        }

        /// <summary>
        /// Mirrors the Inject and Start subscriptions for enabled weather. The camera check covers
        /// the case where no active camera remains during teardown.
        /// </summary>
        private void OnDestroy()
        {
            if (_weatherType == WeatherConfig.WeatherType.Disabled) return;
            _timeController.AtSunrise -= Sunrise;
            _timeController.AtSunset -= Sunset;
            _timeController.OnDayChanged -= UpdateForecast;
            _timeController.OnHourChangedManually -= HourChangedManually;
            _timeChangerController.OnTimeSpeedChange -= ChangeWeatherSpeed;
            
            if (GameCamera.Active != null)
            {
                GameCamera.Active.OnZoomChange -= rain.UpdatePosition;
                GameCamera.Active.OnZoomChange -= snow.UpdatePosition;
            }
        }

        /// <summary>
        /// Order matters: the season and starting date must be set before GenerateYearForecast
        /// reads _startingDate, and the forecast must exist before it is indexed below.
        /// </summary>
        private void InitializeWeather(Map map)
        {
            rain.InitPrecipitation(map, _weatherConfig);
            snow.InitPrecipitation(map, _weatherConfig);

            rain.SetActive(true);
            snow.SetActive(true);

            InitSeason();
            // _startingDate is the calendar date of day 1, found by stepping back Day − 1 months;
            // GenerateYearForecast then advances 365 / DaysPerYear calendar days per game day,
            // about 30.4 days with 12 days per year.
            _startingDate = _timeController.GetDateTime().AddMonths(-(TimeController.Day - 1));

            SetCurrentWeather(new WeatherState());

            _currentIceSheet = _emptyIceSheet;
            _currentWet = _emptyIceSheet;
            _targetSeasonValue = -1;

            rain.Play();
            snow.Play();

            _weatherData = map.WeatherData;
            _currentDay = TimeController.Day;
            
            SetGrass(1);
            
            var dayIndex = _currentDay - 1;
            // Before sunrise on day 2 or later, the current night belongs to the previous day, so
            // the forecast starts one day earlier.
            if (_currentDay > 1 && TimeController.Hour < TimeController.SunriseHour) dayIndex = _currentDay - 2;
            
            // Two calls build 24 days, that is 48 entries.
            GenerateYearForecast(dayIndex);
            GenerateYearForecast(dayIndex + 12);

            int index = 0;
            // Index 1 is the night entry, used when the clock is before sunrise or after sunset.
            if (TimeController.Hour < TimeController.SunriseHour || TimeController.Hour > TimeController.SunsetHour) index = 1;

            var weather = _weatherForecast[index];
            SetWeatherImmediately(weather);
            SetNextShadows(weather);
        }

        public void InitSeason()
        {
            SetSeasonValue(GetSeason(_timeController.Month));
        }

        /// <summary>
        /// Pausing stops only the emitters that are actually emitting, and unpausing resumes only
        /// those that are paused; thunders are paused and resumed unconditionally.
        /// </summary>
        private void ChangeWeatherSpeed()
        {
            if (TimeController.IsPaused)
            {
                if (rain.RateOverTime > 0)
                {
                    rain.Pause();
                }

                if (snow.RateOverTime > 0)
                {
                    snow.Pause();
                }

                thunders.Pause();
            }
            else
            {
                if (rain.IsPaused)
                {
                    rain.Play();
                }

                if (snow.IsPaused)
                {
                    snow.Play();
                }

                thunders.Unpause();
            }
        }
        
        /// <summary>
        /// When Hour equals SunriseHour or SunsetHour exactly, none of the three branches applies
        /// and the weather stays as it is.
        /// </summary>
        private void HourChangedManually()
        {
            // Rewinding to before sunrise rebuilds the forecast from the previous day, applies its
            // night, and keeps that day at index 0 so the next sunrise moves it to history.
            if (TimeController.Hour < TimeController.SunriseHour)
            {
                _weatherForecast.Clear();
                // _currentDay − 2 is the zero-based index of the previous day and is clamped to 0.
                // Only 24 entries are regenerated here.
                GenerateYearForecast(_currentDay - 2);
                
                SetWeatherImmediately(_weatherForecast[1]);
                
            }
            
            if (TimeController.Hour > TimeController.SunriseHour && TimeController.Hour < TimeController.SunsetHour)
            {
                SetWeatherImmediately(_weatherForecast[0]);
            }
            
            if (TimeController.Hour > TimeController.SunsetHour)
            {
                SetWeatherImmediately(_weatherForecast[1]);
            }
        }

        /// <summary>
        /// Maps cloud cover to a shadow strength between 0.6 and 1: coverage 0 gives 1.0, 50 gives
        /// 0.8 and 100 gives 0.6.
        /// </summary>
        private float RecalculateClouds2Shadows01(float forecastCoverage)
        {
            return 0.4f * (-forecastCoverage / 100 + 1) + _maxWetness;
        }

        /// <summary>
        /// Builds 12 day/night pairs starting at a zero-based day index, with negative indices
        /// clamped to 0. Each day comes from the scripted forecast while it lasts, otherwise from
        /// map data at the matching calendar date. Entries are appended after any already in the
        /// forecast.
        /// </summary>
        private void GenerateYearForecast(int fromDayIndex)
        {
            if (fromDayIndex < 0)
            {
                fromDayIndex = 0;
            }

            var days = new WeatherState[12];
            var nights = new WeatherState[12];

            for (int i = 0; i < 12; i++)
            {
                if (_weatherType == WeatherConfig.WeatherType.Scripted && i + fromDayIndex < scriptedWeatherForecast.dailyWeather.Count)
                {
                    days[i] = scriptedWeatherForecast.dailyWeather[i + fromDayIndex].day;
                    EraseSmallClouds(days[i]);
                    nights[i] = scriptedWeatherForecast.dailyWeather[i + fromDayIndex].night;
                    EraseSmallClouds(nights[i]);
                }
                else
                {
                    var currentDateTime = _startingDate.AddDays((i + fromDayIndex) * (365f / _timeController.DaysPerYear));
                    var weatherData = _weatherData.GetWeatherForDay(currentDateTime);
                    
                    days[i] = GetWeatherState(weatherData, false, i + fromDayIndex);
                    EraseSmallClouds(days[i]);
                    
                    nights[i] = GetWeatherState(weatherData, true, i + fromDayIndex);
                    EraseSmallClouds(nights[i]);
                }
            }

            // The analyser gets the day and night arrays before they are interleaved into the
            // forecast; the last argument is true only for the block starting at day index 0.
            _forecastAnalyser.AnalyseYear(days, nights, fromDayIndex == 0);

            // Interleaves the arrays to keep the day, night, day, night layout the rest of the
            // class indexes by.
            for (int i = 0; i < 12; i++)
            {
                _weatherForecast.Add(days[i]);
                _weatherForecast.Add(nights[i]);
            }
        }

        /// <summary>
        /// Snaps clouds using fractions of 100. With clear 0.1, minimum 0.25 and heavy 0.9: 5
        /// becomes 0, 15 becomes 25, 95 becomes 100, and 50 is unchanged.
        /// </summary>
        private void EraseSmallClouds(WeatherState weather)
        {
            if (weather.clouds / 100 <= _weatherConfig.clearSkyCoverageThreshold)
            {
                weather.clouds = 0;
            }
            else if (weather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold &&
                     weather.clouds / 100 < _weatherConfig.minCloudCoverage)
            {
                weather.clouds = _weatherConfig.minCloudCoverage * 100;
            }
            else if (weather.clouds / 100 > _weatherConfig.heavyCloudsThreshold)
            {
                weather.clouds = 100;
            }
        }

        /// <summary>
        /// Moves toward the night entry at index 1 and stages shadows for index 2, the next
        /// daytime. SetNewWeather must run before RunWeatherChange because it reads _currentWeather
        /// as the transition's start.
        /// </summary>
        private void Sunset()
        {
            _lightController.SwitchGodRays(false);

            SetNewWeather(_weatherForecast[1]);
            SetNextShadows(_weatherForecast[2]);
            RunWeatherChange(_weatherForecast[1]);
        }

        /// <summary>
        /// Day is read before MoveDayToHistory so the refill in MoveDayToHistory uses the new day.
        /// After the shift, index 0 is today's daytime and two developed entries are consumed,
        /// clamped at zero.
        /// </summary>
        private void Sunrise()
        {
            _currentDay = TimeController.Day;
            MoveDayToHistory(_currentDay);
            SetDevelopedForecastEntries(_developedForecastEntries - 2);

            SetNewWeather(_weatherForecast[0]);
            RunWeatherChange(_weatherForecast[0]);

            // God rays appear only under 75–95% cloud with precipitation below the minimum.
            if (_currentWeather.clouds > 75 && _currentWeather.clouds < 95 && _currentWeather.precipitation < _minPrecipitation)
            {
                _lightController.SwitchGodRays(true);
            }
            else
            {
                _lightController.SwitchGodRays(false);
            }
        }
        
        /// <summary>
        /// AddForecastProgress(0) adds nothing. It reports the fraction against the updated cost,
        /// and completes an entry if the stored points already cover that cost.
        /// </summary>
        private void RunWeatherChange(WeatherState weatherState)
        {
            SetCurrentWeather(weatherState);
            UpdateForecastCost();
            AddForecastProgress(0f);
            OnWeatherChanged?.Invoke(_currentWeather);
            OnCurrentForecastChanged?.Invoke();
        }

        /// <summary>
        /// Acts only once at least one gameplay second of the new day has passed. A forward jump of
        /// 2 or more days generates entries as needed and moves that many pairs to history. A
        /// backward jump restores pairs from the history's end. Any other offset moves a single
        /// pair.
        /// </summary>
        private void UpdateForecast(int day)
        {
            if (TimeController.CurrentDayGameplaySeconds < 1)
                return;

            int offset = day - _currentDay;

            if (offset > 1)
            {
                // Ensures enough entries exist before moving days. For example, offset 30 with 48
                // entries gives 60 − 48 = 12 missing entries, so 12 / 24 + 1 = 1 extra block is
                // generated.
                var daysToGenerate = offset * 2 - _weatherForecast.Count;
                if (daysToGenerate >= 0)
                {
                    var yearsToGenerate = daysToGenerate / 24 + 1;
                    for (var i = 0; i < yearsToGenerate; i++)
                    {
                        var fromDayIndex = _currentDay - 1 + _weatherForecast.Count / 2 + i * 12;
                        GenerateYearForecast(fromDayIndex);
                    }
                }
                
                var forecastCount = _weatherForecast.Count;
                // Bounded by the pre-move count, so no more pairs are moved than the forecast held
                // when the loop started.
                for (var i = 0; i < offset && i * 2 < forecastCount; i++)
                {
                    MoveDayToHistory(_currentDay + i + 1);
                }
            }
            else if (offset < 0)
            {
                offset = Mathf.Abs(offset);
                // Before sunrise, two extra days are pulled back. Jumping from day 10 to day 7 at
                // noon restores 6 entries; before sunrise it restores 10. The history must hold at
                // least offset × 2 entries.
                if (TimeController.Hour < TimeController.SunriseHour)
                {
                    offset += 2;
                }
                var days = _weatherHistory.GetRange(_weatherHistory.Count - offset * 2, offset * 2);
                _weatherHistory.RemoveRange(_weatherHistory.Count - offset * 2, offset * 2);
                days.AddRange(_weatherForecast);
                _weatherForecast = days;
            }
            else
            {
                MoveDayToHistory(day);
            }
            
            // Before sunrise the forecast head is treated as the previous day, and its night at
            // index 1 is applied.
            if (TimeController.Hour < TimeController.SunriseHour)
            {
                _currentDay = day - 1;
                SetWeatherImmediately(_weatherForecast[1]);
            }
            else
            {
                _currentDay = day;
                if (_timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Night)
                {
                    SetWeatherImmediately(_weatherForecast[1]);
                }
                else
                {
                    SetWeatherImmediately(_weatherForecast[0]);
                }
            }
        }

        /// <summary>
        /// Spreads the change over the length of the current day or night phase. Moving from 1 to 2
        /// over a 600-second day gives 1/600 per gameplay second, which Update applies until it is
        /// within SeasonEpsilon.
        /// </summary>
        public void SetTargetSeasonValue(float newTargetSeasonValue)
        {
            _targetSeasonValue = newTargetSeasonValue;
            if (_timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Night)
            {
                _seasonChangePerGameplaySecond = (_targetSeasonValue - seasonValue) / TimeController.NightLengthInGameplaySeconds;
            }
            else
            {
                _seasonChangePerGameplaySecond = (_targetSeasonValue - seasonValue) / TimeController.DayLengthInGameplaySeconds;
            }
        }

        /// <summary>
        /// Moves one day/night pair into history and refills when 12 or fewer days remain. For
        /// example, on day 5 with 24 entries left, the next block starts at index 4 + 12 = 16,
        /// which follows the last kept day.
        /// </summary>
        private void MoveDayToHistory(int day)
        {
            _weatherHistory.Add(_weatherForecast[0]);
            _weatherHistory.Add(_weatherForecast[1]);
            _weatherForecast.RemoveRange(0, 2);
            
            if (_weatherForecast.Count <= 24)
            {
                var forecastDay = day - 1 + _weatherForecast.Count / 2;
                GenerateYearForecast(forecastDay);
            }
        }

        /// <summary>
        /// Aggregates one DailyWeather over the daylight or night hours. Clouds, precipitation and
        /// wind are averaged; temperature is the daytime maximum or the nightly minimum. With
        /// sunrise 6.5 and sunset 20, the day covers hours 6–19 (14 hours) and the night covers
        /// 20–23 and then 0–5 of the same record (10 hours).
        /// </summary>
        private WeatherState GetWeatherState(DailyWeather weatherData, bool night, int dayIndex)
        {
            int index;

            float cloud = 0;
            float precipitation = 0;
            float maxTemp = float.MinValue;
            float minTemp = float.MaxValue;
            float windDir = 0;
            float windSpeed = 0;
            var state = new WeatherState();

            var numOfHoursBetween = night
                ? Mathf.FloorToInt(TimeController.SunriseHour) + 24 - Mathf.FloorToInt(TimeController.SunsetHour)
                : Mathf.FloorToInt(TimeController.SunsetHour) - Mathf.FloorToInt(TimeController.SunriseHour);
            var hourStart = night
                ? Mathf.FloorToInt(TimeController.SunsetHour)
                : Mathf.FloorToInt(TimeController.SunriseHour);

            for (int i = 0; i < numOfHoursBetween; i++)
            {
                index = hourStart + i;
                if (index > 23)
                {
                    index -= 24;
                }

                cloud += weatherData.Clouds[index];
                precipitation += weatherData.Precipitation[index];
                maxTemp = weatherData.Temperature[index] > maxTemp ? weatherData.Temperature[index] : maxTemp;
                minTemp = weatherData.Temperature[index] < minTemp ? weatherData.Temperature[index] : minTemp;
                windDir += weatherData.WindDir[index];
                windSpeed += weatherData.WindSpeed[index];
            }

            state.clouds = cloud / numOfHoursBetween;
            state.precipitation = precipitation / numOfHoursBetween;
            state.temperature = night ? minTemp : maxTemp;
            state.windDirection = windDir / numOfHoursBetween;
            state.windStrength = windSpeed / numOfHoursBetween;
            // Only night entries can be full moon, on the last phase of the cycle. With cycle
            // length 8 and starting phase 3, day index 4 gives (4 + 3) % 8 = 7, so that night is
            // full moon.
            var moonCyclePhase = (dayIndex + _weatherConfig.startingMoonCyclePhase) % _weatherConfig.moonCycleLength;
            state.isFullMoon = moonCyclePhase == _weatherConfig.moonCycleLength - 1 && night;

            return state;
        }

        /// <summary>
        /// Stages the target with the light controller and records it in the field without applying
        /// it now.
        /// </summary>
        private void SetNextShadows(WeatherState newWeatherState)
        {
            var value = RecalculateClouds2Shadows01(newWeatherState.clouds);
            _lightController.SetNextShadows(value);
            shadowsStrengthValue = value;
        }

        /// <summary>
        /// StopAllCoroutines cancels any running weather, frost, grass or land transition on this
        /// behaviour before values are snapped, so none of them can overwrite the new state
        /// afterwards.
        /// </summary>
        private void SetWeatherImmediately(WeatherState newWeatherState)
        {
            SetCurrentWeather(newWeatherState);

            StopAllCoroutines();

            var season = GetSeason(_timeController.Month);
            SetSeasonValue(season);

            // At night the shadows are only staged; during daylight they are applied at once.
            if (TimeController.Hour < TimeController.SunriseHour ||
                TimeController.Hour > TimeController.SunsetHour)
            {
                SetNextShadows(newWeatherState);
            }
            else
            {
                var value = RecalculateClouds2Shadows01(newWeatherState.clouds);
                SetShadowsStrength(value);
            }

            // Precipitation shows only above the minimum and with clouds above the clear-sky
            // fraction; the temperature then picks rain with optional thunder, or snow with grass
            // hidden.
            if (newWeatherState.precipitation > _minPrecipitation &&
                newWeatherState.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
            {
                if (newWeatherState.temperature > 0)
                {
                    rain.SetRateOverTime(CalculatePrecipitationEmission(newWeatherState.precipitation));
                    snow.SetRateOverTime(0);

                    if (newWeatherState.IsMegaStorm())
                    {
                        thunders.StartThunders();
                    }
                    else
                    {
                        thunders.StopThunders();
                    }

                    SetGrass(1);
                    SetSnowValue(0);
                    SetWetValue(1);

                    _currentIceSheet = _emptyIceSheet;
                    _currentWet = _maxIceSheet;
                }
                else
                {
                    snow.SetRateOverTime(CalculatePrecipitationEmission(newWeatherState.precipitation) * _weatherConfig.snowToRainEmissionRatio);
                    rain.SetRateOverTime(0);
                    
                    thunders.StopThunders();

                    SetGrass(0);
                    SetSnowValue(_maxIceSheet);
                    SetWetValue(0);

                    _currentIceSheet = _maxIceSheet;
                    _currentWet = _emptyIceSheet;
                }
            }
            else
            {
                rain.SetRateOverTime(0);
                snow.SetRateOverTime(0);
                thunders.StopThunders();

                SetGrass(1);
                SetSnowValue(0);
                SetWetValue(0);

                _currentIceSheet = _emptyIceSheet;
                _currentWet = _emptyIceSheet;
            }

            // Frost is fully on at or below zero degrees; _emptyIceSheet serves as the freezing
            // point here.
            if (newWeatherState.temperature > _emptyIceSheet)
            {
                SetFrost(0);
            }
            else
            {
                SetFrost(1);
            }

            SetCoverageValue(newWeatherState.clouds);
            SetWindStrengthValue(newWeatherState.windStrength);
            SetWindDirectionValue(newWeatherState.windDirection);

            OnTemperatureChange?.Invoke(newWeatherState.temperature);

            if (_showDebugLogs)
            {
                LogWeather(newWeatherState, season);
            }
            
            OnWeatherChangedImmediately?.Invoke(newWeatherState);
        }

        /// <summary>
        /// Starts gradual transitions from _currentWeather to the new state, which the caller
        /// commits afterwards. Summer (parameter 0) snaps the season; any other season starts a
        /// timed change.
        /// </summary>
        private void SetNewWeather(WeatherState newWeatherState)
        {
            var season = GetSeason(_timeController.Month);

            if (season == _emptyIceSheet)
            {
                SetSeasonValue(0);
            }
            else
            {
                SetTargetSeasonValue(season);
            }

            StartCoroutine(ChangeWeatherState(_currentWeather, newWeatherState));

            // Frost lerps only when the temperature crosses zero, in either direction.
            if (_currentWeather.temperature > _emptyIceSheet && newWeatherState.temperature <= _emptyIceSheet)
            {
                StartCoroutine(ChangeWaterState(_emptyIceSheet, _maxIceSheet));
            }

            if (_currentWeather.temperature <= _emptyIceSheet && newWeatherState.temperature > _emptyIceSheet)
            {
                StartCoroutine(ChangeWaterState(_maxIceSheet, _emptyIceSheet));
            }

            // Grass lerps from one minus the committed ice sheet. With an ice sheet of 0.4,
            // snowfall shortens grass from 0.6 to 0, and warm weather grows it from 0.6 to 1.
            if (newWeatherState.temperature <= _emptyIceSheet && newWeatherState.precipitation > _minPrecipitation)
            {
                StartCoroutine(ChangeGrassLength(_maxIceSheet - _currentIceSheet, _emptyIceSheet));
            }

            if (newWeatherState.temperature > _emptyIceSheet && _currentIceSheet > _emptyIceSheet)
            {
                StartCoroutine(ChangeGrassLength(_maxIceSheet - _currentIceSheet, _maxIceSheet));
            }

            StartCoroutine(ChangeLandAppearance(newWeatherState));

            if (_showDebugLogs)
            {
                LogWeather(newWeatherState, season);
            }
        }

        /// <summary>
        /// Precipitation is labelled snow at or below zero degrees, and the season target is noted
        /// only when it differs from seasonValue by more than 0.001.
        /// </summary>
        private void LogWeather(WeatherState newWeatherState, float targetSeason)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(string.Format($"Weather change! New weather: clouds - {newWeatherState.clouds}"));
            builder.Append(string.Format($"{(newWeatherState.temperature <= 0 ? ", snow intensity - " : ", rain intensity - ")} + " +
                                         $"{newWeatherState.precipitation}"));
            builder.Append(string.Format($", temperature - {newWeatherState.temperature}"));
            builder.Append(string.Format($", wind direction - {newWeatherState.windDirection}"));
            builder.Append(string.Format($", wind strength - {newWeatherState.windStrength}"));
            if (newWeatherState.isFullMoon)
            {
                builder.Append(", Full Moon ");
            }
            else
            {
                builder.Append(", Not Full Moon ");
            }

            if (Mathf.Abs(targetSeason - seasonValue) > 0.001f)
            {
                builder.Append(string.Format($", season change towards - {targetSeason}"));
            }

            Debug.Log(builder);
        }

        /// <summary>
        /// Months outside 1–12 fall back to January. The season comes from the current biome's
        /// per-month table and is turned into the 0–3 parameter.
        /// </summary>
        public float GetSeason(int month)
        {
            Season season;
            // Assumes the current biome is an SELROZOBiome; any other type makes biome null.
            var biome = _biomesController.CurrentBiome as SELROZOBiome;
            switch (month)
            {
                case 1:
                    season = biome.monthlySeasons.january;
                    break;
                case 2:
                    season = biome.monthlySeasons.february;
                    break;
                case 3:
                    season = biome.monthlySeasons.march;
                    break;
                case 4:
                    season = biome.monthlySeasons.april;
                    break;
                case 5:
                    season = biome.monthlySeasons.may;
                    break;
                case 6:
                    season = biome.monthlySeasons.june;
                    break;
                case 7:
                    season = biome.monthlySeasons.july;
                    break;
                case 8:
                    season = biome.monthlySeasons.august;
                    break;
                case 9:
                    season = biome.monthlySeasons.september;
                    break;
                case 10:
                    season = biome.monthlySeasons.october;
                    break;
                case 11:
                    season = biome.monthlySeasons.november;
                    break;
                case 12:
                    season = biome.monthlySeasons.december;
                    break;
                default:
                    season = biome.monthlySeasons.january;
                    break;
            }

            return Season2Parameter(season);
        }

        /// <summary>
        /// Any Season value not listed yields 0, the same as Summer.
        /// </summary>
        private float Season2Parameter(Season season)
        {
            switch (season)
            {
                case Season.Summer:
                    return 0;
                case Season.Autumn:
                    return 1;
                case Season.Winter:
                    return 2;
                case Season.Spring:
                    return 3;
            }

            return 0;
        }

        /// <summary>
        /// Lerps each channel over _weatherChangeTime, and only when its start and target differ by
        /// more than 0.01. Thunder stops at the start if a storm ends and starts at the end if one
        /// begins, once the final rain and snow emission rates are set.
        /// </summary>
        private IEnumerator ChangeWeatherState(WeatherState currentWeather, WeatherState targetWeather)
        {
            float time = 0;

            PrepareRainLerp(currentWeather, targetWeather);
            PrepareSnowLerp(currentWeather, targetWeather);

            if (currentLightning == 1 && targetLightning == 0)
            {
                thunders.StopThunders();
            }

            while (time < _weatherChangeTime)
            {
                if (Mathf.Abs(currentRain - targetRain) > 0.01f)
                {
                    LerpRain(time);
                }

                if (Mathf.Abs(currentSnow - targetSnow) > 0.01f)
                {
                    LerpSnow(time);
                }

                if (Mathf.Abs(currentWeather.clouds - targetWeather.clouds) > 0.01f)
                {
                    SetCoverageValue(Mathf.Lerp(currentWeather.clouds, targetWeather.clouds, time / _weatherChangeTime));
                }

                if (Mathf.Abs(currentWeather.windDirection - targetWeather.windDirection) > 0.01f ||
                    Mathf.Abs(currentWeather.windStrength - targetWeather.windStrength) > 0.01f)
                {
                    SetWindStrengthValue(Mathf.Lerp(currentWeather.windStrength, targetWeather.windStrength,
                        time / _weatherChangeTime));
                    SetWindDirectionValue(Mathf.Lerp(currentWeather.windDirection, targetWeather.windDirection,
                        time / _weatherChangeTime));
                }

                if (Mathf.Abs(currentWeather.temperature - targetWeather.temperature) > 0.01f)
                {
                    OnTemperatureChange?.Invoke(
                        Mathf.Lerp(currentWeather.temperature, targetWeather.temperature, time / _weatherChangeTime)
                    );
                }

                time += TimeController.GameplayDeltaTime;

                yield return null;
            }

            rain.SetRateOverTime(CalculatePrecipitationEmission(targetRain));
            snow.SetRateOverTime(CalculatePrecipitationEmission(targetSnow) * _weatherConfig.snowToRainEmissionRatio);

            if (targetLightning == 1 && currentLightning == 0)
            {
                thunders.StartThunders();
            }
        }

        /// <summary>
        /// Lerps frost over the water freezing time, then sets the exact target so the last frame
        /// lands on it.
        /// </summary>
        private IEnumerator ChangeWaterState(float startingFrost, float targetFrost)
        {
            float time = 0;
            while (time < _waterFreezingTime)
            {
                SetFrost(Mathf.Lerp(startingFrost, targetFrost, time / _waterFreezingTime));
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }

            SetFrost(targetFrost);
        }

        /// <summary>
        /// Same pattern as ChangeWaterState, using the grass change time.
        /// </summary>
        private IEnumerator ChangeGrassLength(float startingLength, float targetLength)
        {
            float time = 0;
            while (time < _grassChangeTime)
            {
                SetGrass(Mathf.Lerp(startingLength, targetLength, time / _grassChangeTime));
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }

            SetGrass(targetLength);
        }

        /// <summary>
        /// Committed ground values that serve as lerp start points; they change only at the end of
        /// ChangeLandAppearance or in SetWeatherImmediately.
        /// </summary>
        private float _currentIceSheet;
        private float _currentWet;

        /// <summary>
        /// Freezing precipitation targets a full ice sheet, freezing without precipitation keeps
        /// the current sheet, and both clear wetness. Warm precipitation targets wetness 0.6, warm
        /// dry weather targets 0, and both clear the ice sheet.
        /// </summary>
        private IEnumerator ChangeLandAppearance(WeatherState targetWeather)
        {
            float time = 0;

            float targetWet;
            float targetIceSheet;
            if (targetWeather.temperature <= 0)
            {
                if (targetWeather.precipitation >= _minPrecipitation &&
                    targetWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                {
                    targetIceSheet = _maxIceSheet;
                }
                else
                {
                    targetIceSheet = _currentIceSheet;
                }

                targetWet = _emptyIceSheet;
            }
            else
            {
                if (targetWeather.precipitation >= _minPrecipitation &&
                    targetWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                {
                    targetWet = _maxWetness;
                }
                else
                {
                    targetWet = _emptyIceSheet;
                }

                targetIceSheet = _emptyIceSheet;
            }

            // Creating requires starting from no ice sheet at all; melting requires starting above
            // the threshold and ending at zero.
            _isCreatingIceSheet = _currentIceSheet == _emptyIceSheet && targetIceSheet > _iceSheetThreshold;
            _idMeltingIceSheet = _currentIceSheet > _iceSheetThreshold && targetIceSheet == _emptyIceSheet;

            while (time < _landAppearanceChangeTime)
            {
                if (Mathf.Abs(_currentIceSheet - targetIceSheet) > 0.01f)
                {
                    SetSnowValue(Mathf.Lerp(_currentIceSheet, targetIceSheet, time / _landAppearanceChangeTime));
                }

                if (Mathf.Abs(_currentWet - targetWet) > 0.01f)
                {
                    SetWetValue(Mathf.Lerp(_currentWet, targetWet, time / _landAppearanceChangeTime));
                }

                time += TimeController.GameplayDeltaTime;

                yield return null;
            }

            // The committed values change only after the loop, so every frame of the lerp
            // interpolates from the same start.
            _currentIceSheet = targetIceSheet;
            _currentWet = targetWet;
            SetSnowValue(targetIceSheet);
            SetWetValue(targetWet);
        }

        /// <summary>
        /// Shared fields filled by the Prepare methods at the start of each ChangeWeatherState, so
        /// they hold the values from the most recent call.
        /// </summary>
        private float currentRain;
        private float currentSnow;
        private float currentLightning;
        private float targetRain;
        private float targetSnow;
        private float targetLightning;

        /// <summary>
        /// Rain counts only above zero degrees, with precipitation at or above the minimum and
        /// clouds above the clear-sky fraction. Lightning is 1 only for a warm mega storm.
        /// </summary>
        private void PrepareRainLerp(WeatherState currentWeather, WeatherState targetWeather)
        {
            if (currentWeather.temperature <= 0)
            {
                currentRain = _emptyIceSheet;
                currentLightning = _emptyIceSheet;
            }
            else
            {
                currentRain = (currentWeather.precipitation >= _minPrecipitation &&
                               currentWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                    ? currentWeather.precipitation
                    : _emptyIceSheet;
                if (currentWeather.IsMegaStorm())
                {
                    currentLightning = _maxIceSheet;
                }
                else
                {
                    currentLightning = _emptyIceSheet;
                }
            }

            if (targetWeather.temperature <= 0)
            {
                targetRain = _emptyIceSheet;
                targetLightning = _emptyIceSheet;
            }
            else
            {
                targetRain = (targetWeather.precipitation >= _minPrecipitation &&
                              targetWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                    ? targetWeather.precipitation
                    : _emptyIceSheet;
                if (targetWeather.IsMegaStorm())
                {
                    targetLightning = _maxIceSheet;
                }
                else
                {
                    targetLightning = _emptyIceSheet;
                }
            }
        }

        /// <summary>
        /// Mirror of PrepareRainLerp: snow counts only at or below zero degrees, under the same
        /// precipitation and cloud tests.
        /// </summary>
        private void PrepareSnowLerp(WeatherState currentWeather, WeatherState targetWeather)
        {
            if (currentWeather.temperature <= 0)
            {
                currentSnow = (currentWeather.precipitation >= _minPrecipitation &&
                               currentWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                    ? currentWeather.precipitation
                    : _emptyIceSheet;
            }
            else
            {
                currentSnow = _emptyIceSheet;
            }

            if (targetWeather.temperature <= 0)
            {
                targetSnow = (targetWeather.precipitation >= _minPrecipitation &&
                              targetWeather.clouds / 100 > _weatherConfig.clearSkyCoverageThreshold)
                    ? targetWeather.precipitation
                    : _emptyIceSheet;
            }
            else
            {
                targetSnow = _emptyIceSheet;
            }
        }

        /// <summary>
        /// Time / _weatherChangeTime stays below 1 inside the loop, and ChangeWeatherState sets the
        /// exact final rate afterwards.
        /// </summary>
        private void LerpRain(float elapsedTime)
        {
            rain.SetRateOverTime(
                    CalculatePrecipitationEmission(Mathf.Lerp(currentRain, targetRain, elapsedTime / _weatherChangeTime))
            );
        }

        /// <summary>
        /// Snow emission is also scaled by snowToRainEmissionRatio, matching the other places that
        /// set the snow rate.
        /// </summary>
        private void LerpSnow(float elapsedTime)
        {
            snow.SetRateOverTime(
                    CalculatePrecipitationEmission(Mathf.Lerp(currentSnow, targetSnow, elapsedTime / _weatherChangeTime)) * _weatherConfig.snowToRainEmissionRatio
            ); 
        }

        /// <summary>
        /// Linear scaling: precipitation 2 with a ratio of 50 gives an emission rate of 100.
        /// </summary>
        private float CalculatePrecipitationEmission(float precipitationRate)
        {
            return precipitationRate * _precipitation2EmissionRatio;
        }

        /// <summary>
        /// Negative results, such as Sunrise subtracting 2 from 1, are clamped to 0.
        /// </summary>
        private void SetDevelopedForecastEntries(int value)
        {
            if (value < 0)
            {
                _developedForecastEntries = 0;
                return;
            }

            _developedForecastEntries = value;
        }

        private void SetCurrentWeather(WeatherState weatherState)
        {
            _currentWeather = weatherState;
        }

        /// <summary>
        /// A super moon returns true; otherwise a mega storm in today's daytime entry returns
        /// false; otherwise the result is whether the hour lies in the widened daylight window.
        /// With sunrise 6, sunset 20 and offsets 1 and 2, that window is 5 to 22.
        /// </summary>
        public bool InfectedTimeToHide(float sunriseOffset, float sunsetOffset)
        {
            bool isMegaStorm = Forecast[0].IsMegaStorm();

            if (CurrentWeather.IsSuperMoon())
                return true;

            if (isMegaStorm)
                return false;

            return TimeController.IsHourBetween(TimeController.SunriseHour - sunriseOffset,
                                                TimeController.SunsetHour + sunsetOffset);
        }
    }
}
