/*
 * Runs the in-game clock and calendar. LoadSettings must run before Init, because Init reads the
 * config and day length it stores. Init then applies saved TimeData and a map coordinate to set
 * the time, date, sun hours and speed, and subscribes to save signals. Each Update, once the game
 * has started, advances gameplay time by clamped frame time times SpeedMultiplier and rolls to the
 * next day when the day length is passed. It also raises hour, time-of-day, sunrise and sunset
 * events. Most clock values are static so other code can read them without a reference, while date
 * fields and most events need the instance.
 */
using System;
using MapOperator.Runtime.Geography.Coordinates;
using ZenjectExtensions.Installers;
using Serialization;
using UnityEngine;
using Zenject;

namespace Controllers.Time
{
    [Serializable]
    public class TimeController : IDisposable
    {
        /// <summary>
        /// Daylight and darkness lengths of the current day in gameplay seconds, recomputed by
        /// UpdateSunHours.
        /// </summary>
        public static float DayLengthInGameplaySeconds;
        public static float NightLengthInGameplaySeconds;
        /// <summary>
        /// Clock seconds per gameplay second. Example: a 1440 s day gives 86400 / 1440 = 60.
        /// </summary>
        public static int ClockSecondsToGameplaySecondsRatio;

        /// <summary>
        /// Static and cleared in Dispose, so disposing any instance drops every subscriber.
        /// </summary>
        public static event Action<TimesOfDayContainer.TimeOfDay> OnTimeOfDayChanged;

        [Inject] private SignalBus _signalBus;

        private GeoCoordinate _geoCoordinate;
        private Game.GameConfig _gameConfig;

        /// <summary>
        /// True once sunrise or sunset has fired for the current day. SetSunriseAndSunsetFlags
        /// resets them, so each event fires once per day.
        /// </summary>
        private bool _isAtSunriseEventHasInvoked;
        private bool _isAtSunsetEventHasInvoked;

        /// <summary>
        /// Starts at -1 so the first Update after start always raises OnHourChanged.
        /// </summary>
        private int _lastHour = -1;

        private const string TimeControllerLogPrefix = "TimeController - ";
        private static readonly int TimeSpeedShaderPropertyId = Shader.PropertyToID("TimeSpeed");

        [Inject] private TimeChangerController _timeChangerController;

        public event Action OnHourChanged;
        public event Action OnHourChangedManually;
        public event Action<int> OnDayChanged;

        public event Action AtSunrise;
        public event Action AtSunset;

        private const float AverageDaysInMonth = 30.4f;

        /// <summary>
        /// Caps a frame's delta, so a long hitch advances the clock by at most 0.1 s times the
        /// multiplier.
        /// </summary>
        private const float DeltaTimeClamp = 0.1f;

        private const float MinutesPerDay = 24 * 60f;

        /// <summary>
        /// Sum of gameplay deltas since Init reset it to 0; it is not part of the save.
        /// </summary>
        public static float GameplayTime { get; private set; }
        public static float GameplayDeltaTime { get; private set; }
        public static float SpeedMultiplier { get; set; }

        public static float CurrentDayGameplaySeconds { get; private set; }
        public static int Day { get; private set; }
        public int Month { get; private set; }
        public int Year { get; private set; }
        public int DayOfYearInGame { get; private set; }

        public static int DayLengthInSeconds { get; private set; }
        public static int HourLengthInGts { get; private set; }
        public TimesOfDayContainer TimesOfDayContainer { get; private set; }
        public TimesOfDayContainer.TimeOfDay ActiveTimeOfDay { get; set; }

        public static float Hour { get; private set; }
        public static int HourInt { get; private set; }
        public static float SunriseHour { get; private set; }
        public static float SunsetHour { get; private set; }
        public static float HighestSunPositionHour { get; private set; }

        public TimesOfDayContainer.TimeOfDay NightTypeOfDay { get; private set; }
        public TimesOfDayContainer.TimeOfDay DayTypeOfDay { get; private set; }

        public static bool IsPaused => SpeedMultiplier == 0;
        public event Action<float, float, float> OnSunHoursUpdate;

        public int DaysPerYear { get; private set; }


        /// <summary>
        /// Integer division: a day length that does not divide 86400 truncates, e.g. 1000 s gives
        /// 86, and a day length of 0 throws.
        /// </summary>
        private static int GetClockSecondsToGameSecondsRatio =>
            24 * 3600 / JutsuGamesConfig.Runtime.Configs.GetConfig<Game.GameConfig>().dayLengthInSeconds;

        public void LoadSettings()
        {
            TimesOfDayContainer = Resources.Load<TimesOfDayContainer>("TimesOfDay");
            InitTimesOfDay();
            _gameConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<Game.GameConfig>();
            DayLengthInSeconds = _gameConfig.dayLengthInSeconds;
            // Also integer division; a 1000 s day gives 41 gameplay seconds per hour.
            HourLengthInGts = DayLengthInSeconds / 24;
        }

        public void Init
        (TimeData timeData, GeoCoordinate geoCoordinate)
        {
            _geoCoordinate = geoCoordinate;

            // The ratio is set before SetCurrentDayGts, which uses it to derive Hour.
            ClockSecondsToGameplaySecondsRatio = GetClockSecondsToGameSecondsRatio;
            SetCurrentDayGts(timeData.GameplaySeconds);

            // _gameConfig comes from LoadSettings; without that earlier call this line fails.
            DaysPerYear = _gameConfig.daysPerYear;


            // The day of year must be in place before UpdateSunHours reads it.
            SetDayOfYearInGame(timeData.DayOfYearInGame);

            UpdateSunHours();

            GameplayTime = 0;

            Month = timeData.Month;
            Year = timeData.Year;

            var day = timeData.Day;
            // Raises OnDayChanged, so only handlers subscribed before Init hear the loaded day.
            SetDayValue(day);

            LogPrinter.PrintLog($"Initial day: {day}", TimeControllerLogPrefix);

            ActiveTimeOfDay = GetActiveTimeOfDay();

            // Marks the events already passed for the loaded hour, so loading at midday does not
            // fire AtSunrise again.
            SetSunriseAndSunsetFlags();

            _timeChangerController.SetSpeedMultiplier(timeData.TimeSpeed);

            _signalBus.Subscribe<OnSaveSignal>(OnSave);
        }

        public void Dispose()
        {
            OnTimeOfDayChanged = null;
            _signalBus.Unsubscribe<OnSaveSignal>(OnSave);
        }

        /// <summary>
        /// Writes clock, date and current speed into the save data on each OnSaveSignal.
        /// </summary>
        private void OnSave(OnSaveSignal saveSignal)
        {
            saveSignal.SaveData.SetTimeData(CurrentDayGameplaySeconds, DayOfYearInGame, Month, Year, Day,
                SpeedMultiplier);
        }

        private static void SetCurrentDayGts(float value)
        {
            CurrentDayGameplaySeconds = value;
            Hour = GameplaySecondsToHour(CurrentDayGameplaySeconds);
        }

        /// <summary>
        /// Example: with a ratio of 60, 720 gameplay seconds give 720 * 60 / 3600 = 12. Before Init
        /// sets the ratio, it is read from config on each call.
        /// </summary>
        public static float GameplaySecondsToHour(float gameplaySeconds)
        {
            var clockSecondsToGameplaySecondsRatio = ClockSecondsToGameplaySecondsRatio;

            if (clockSecondsToGameplaySecondsRatio == 0)
            {
                clockSecondsToGameplaySecondsRatio = GetClockSecondsToGameSecondsRatio;
            }

            return (gameplaySeconds * clockSecondsToGameplaySecondsRatio) / 3600;
        }

        /// <summary>
        /// Example: sunrise 6, sunset 20 and a 1440 s day give 840 s of daylight and 600 s of
        /// night. The two always add up to one day length.
        /// </summary>
        private void UpdateSunHours()
        {
            var lat = _geoCoordinate.Latitude.Lat;
            var lon = _geoCoordinate.Longitude.Lon;

            SunriseHour = GetSunriseHour(DayOfYearInGame, lat, lon);

            SunsetHour = GetSunsetHour(DayOfYearInGame, lat, lon);


            HighestSunPositionHour = (float)SunSystem.SolarCalculator.GetHighestSunPositionHour(DayOfYearInGame, lat,
                lon);

            OnSunHoursUpdate?.Invoke(SunriseHour, HighestSunPositionHour, SunsetHour);

            DayLengthInGameplaySeconds = (SunsetHour - SunriseHour) * DayLengthInSeconds / 24f;
            NightLengthInGameplaySeconds = (SunriseHour + 24 - SunsetHour) * DayLengthInSeconds / 24f;
        }

        /// <summary>
        /// Blends the solar sunrise with a configured hour by adding them and dividing by
        /// AveragingDivider, then keeps it no earlier than earliestSunriseHour. Example: solar 4,
        /// averaging hour 8 and divider 2 give 6.
        /// </summary>
        public static float GetSunriseHour(int dayOfYear, double lat, double lon)
        {
            var sunriseHour = (float)SunSystem.SolarCalculator.GetSunriseHour(dayOfYear, lat, lon);

            var gameConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<Game.GameConfig>();
            
            sunriseHour = (sunriseHour + gameConfig.SunriseAveragingHour) / gameConfig.AveragingDivider;
            
            if (sunriseHour < gameConfig.earliestSunriseHour)
            {
                sunriseHour = gameConfig.earliestSunriseHour;
            }

            return sunriseHour;
        }

        /// <summary>
        /// Same blend for sunset, kept no later than latestSunsetHour.
        /// </summary>
        public static float GetSunsetHour(int dayOfYear, double lat, double lon)
        {
            var sunsetHour = (float)SunSystem.SolarCalculator.GetSunsetHour(dayOfYear, lat, lon);

            var gameConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<Game.GameConfig>();
            
            sunsetHour = (sunsetHour + gameConfig.SunsetAveragingHour) / gameConfig.AveragingDivider;

            if (sunsetHour > gameConfig.latestSunsetHour)
            {
                sunsetHour = gameConfig.latestSunsetHour;
            }

            return sunsetHour;
        }

        /// <summary>
        /// UpdateDate must run while Day still holds the old value, because it works from the
        /// difference. Sun hours are recomputed for the new day of year before OnDayChanged fires,
        /// and the flags are then re-derived for the current hour.
        /// </summary>
        public void SetDay(int dayValue)
        {
            UpdateDate(dayValue);

            UpdateSunHours();

            SetDayValue(dayValue);

            SetSunriseAndSunsetFlags();
        }

        /// <summary>
        /// An hour exactly equal to SunriseHour or SunsetHour matches no branch and leaves both
        /// flags as they were.
        /// </summary>
        private void SetSunriseAndSunsetFlags()
        {
            if (Hour < SunriseHour)
            {
                _isAtSunriseEventHasInvoked = false;
                _isAtSunsetEventHasInvoked = false;
            }

            if (Hour > SunriseHour && Hour < SunsetHour)
            {
                _isAtSunriseEventHasInvoked = true;
                _isAtSunsetEventHasInvoked = false;
            }

            if (Hour > SunsetHour)
            {
                _isAtSunriseEventHasInvoked = true;
                _isAtSunsetEventHasInvoked = true;
            }
        }

        private void SetDayValue(int dayValue)
        {
            Day = dayValue;
            OnDayChanged?.Invoke(dayValue);
        }

        private void SetNextDay()
        {
            var day = Day + 1;
            SetDay(day);

            LogPrinter.PrintLog($"Day passed, current day: {day}", TimeControllerLogPrefix);
        }

        /// <summary>
        /// Moves the day of year by 365 / DaysPerYear (integer division) per game day. Example:
        /// with DaysPerYear 73 the step is 5. Day 362 plus one day gives 367; month 13 wraps to 1,
        /// the year goes up by 1 and the day of year becomes 2. A step below 0 borrows a year, and
        /// exactly 365 is kept as it is.
        /// </summary>
        private void UpdateDate(int dayValue)
        {
            var differenceInDays = dayValue - Day;

            var dayInYearIncrement = 365 / DaysPerYear * differenceInDays;
            var dayIntYearNew = DayOfYearInGame + dayInYearIncrement;

            if (dayIntYearNew < 0)
            {
                dayIntYearNew = 365 + dayIntYearNew;
                Year--;
            }

            Month = Mathf.CeilToInt(dayIntYearNew / AverageDaysInMonth);
            if (Month > 12)
            {
                Month %= 12;
            }

            if (dayIntYearNew > 365)
            {
                Year += dayIntYearNew / 365;
                
                SetDayOfYearInGame(dayIntYearNew % 365);
                return;
            }

            SetDayOfYearInGame(dayIntYearNew);
        }

        private void SetDayOfYearInGame(int value)
        {
            DayOfYearInGame = value;
        }

        /// <summary>
        /// If several entries share a type the last one wins; a type with no entry leaves its
        /// property unset.
        /// </summary>
        private void InitTimesOfDay()
        {
            for (var i = 0; i < TimesOfDayContainer.TimesOfDayCount; i++)
            {
                var timeOfDay = TimesOfDayContainer.GetTimeOfDayByIndex(i);

                switch (timeOfDay.TimeOfDayType)
                {
                    case TimeOfDayType.Day:
                        DayTypeOfDay = timeOfDay;
                        break;
                    case TimeOfDayType.Night:
                        NightTypeOfDay = timeOfDay;
                        break;
                }
            }
        }

        /// <summary>
        /// Jumps to a whole hour within the current day, then re-derives the time of day and the
        /// flags, so skipping past sunrise does not fire AtSunrise later. OnDayChanged is not
        /// raised. _lastHour is not updated, so the next Update raises OnHourChanged again.
        /// </summary>
        public void SetHour(int hour)
        {
            SetCurrentDayGts(ConvertGthToGts(hour));
            CheckTimeOfDayChanged();
            SetSunriseAndSunsetFlags();
            OnHourChanged?.Invoke();
            OnHourChangedManually?.Invoke();
        }

        private void CheckTimeOfDayChanged()
        {
            if (IsTimeOfDayChanged())
            {
                OnTimeOfDayChanged?.Invoke(ActiveTimeOfDay);
            }
        }

        internal void Update()
        {
            if (!GameInitializer.IsGameStarted)
            {
                return;
            }

            // Unity frame time, so the scaled Time.timeScale also affects the clock on top of
            // SpeedMultiplier.
            var deltaTime = UnityEngine.Time.deltaTime;
            if (deltaTime > DeltaTimeClamp)
            {
                deltaTime = DeltaTimeClamp;
            }

            GameplayDeltaTime = deltaTime * SpeedMultiplier;

            GameplayTime += GameplayDeltaTime;

            var currentDayGts = CurrentDayGameplaySeconds + GameplayDeltaTime;

            // On rollover the overflow is dropped: the new day starts at exactly 0. A value equal
            // to DayLengthInSeconds is kept for one frame.
            if (currentDayGts > DayLengthInSeconds)
            {
                SetCurrentDayGts(0);
                SetNextDay();
            }
            else
            {
                SetCurrentDayGts(currentDayGts);
            }

            CheckHourChanged();
            CheckTimeOfDayChanged();
            CheckIfSunrise();
            CheckIfSunset();

            // The shader receives this frame's gameplay delta, which is 0 while paused.
            Shader.SetGlobalFloat(TimeSpeedShaderPropertyId, GameplayDeltaTime);
        }

        private void CheckIfSunrise()
        {
            if (Hour > SunriseHour && !_isAtSunriseEventHasInvoked)
            {
                AtSunrise?.Invoke();
                _isAtSunriseEventHasInvoked = true;
            }
        }

        private void CheckIfSunset()
        {
            if (Hour > SunsetHour && !_isAtSunsetEventHasInvoked)
            {
                AtSunset?.Invoke();
                _isAtSunsetEventHasInvoked = true;
            }
        }

        private void CheckHourChanged()
        {
            HourInt = (int)Hour;

            if (HourInt == _lastHour)
            {
                return;
            }

            _lastHour = HourInt;
            OnHourChanged?.Invoke();
        }

        /// <summary>
        /// Updates ActiveTimeOfDay as a side effect, so a second call in the same state returns
        /// false.
        /// </summary>
        public bool IsTimeOfDayChanged()
        {
            var newTimeOfDay = GetActiveTimeOfDay();

            if (ActiveTimeOfDay != newTimeOfDay)
            {
                ActiveTimeOfDay = newTimeOfDay;
                return true;
            }

            return false;
        }

        /// <summary>
        /// An hour exactly at sunrise or sunset counts as night.
        /// </summary>
        public TimesOfDayContainer.TimeOfDay GetActiveTimeOfDay()
        {
            if (Hour > SunriseHour && Hour < SunsetHour)
            {
                return DayTypeOfDay;
            }

            return NightTypeOfDay;
        }

        public static bool IsNight()
        {
            return IsHourBetween(SunsetHour, SunriseHour);
        }

        public static bool IsHourBetween(float startHour, float endHour)
        {
            return IsHourBetween(Hour, startHour, endHour);
        }

        /// <summary>
        /// Inclusive at both ends. When start is greater than end the range wraps past midnight:
        /// start 20 and end 6 include 22 and 3 but not 12.
        /// </summary>
        public static bool IsHourBetween(float hour, float startHour, float endHour)
        {
            if (startHour <= endHour)
            {
                //Between
                if (hour >= startHour && hour <= endHour)
                {
                    return true;
                }
            }
            else
            {
                //Between out
                if (hour >= startHour || hour <= endHour)
                {
                    return true;
                }
            }

            return false;
        }

        public static float ConvertGtsToGth(float gts)
        {
            return gts / HourLengthInGts;
        }

        public static float ConvertGthToGts(float gth)
        {
            return HourLengthInGts * gth;
        }

        /// <summary>
        /// The day is fixed at the 20th. The DateTime constructor throws for a Month outside 1 to
        /// 12.
        /// </summary>
        public DateTime GetDateTime()
        {
            return new DateTime(Year, Month, 20);
        }

        public static TimeSpan GetTimeSpan()
        {
            // Example: 720 gameplay seconds times a ratio of 60 give 43200 s, which reads as
            // 12:00.
            return TimeSpan.FromSeconds(CurrentDayGameplaySeconds * ClockSecondsToGameplaySecondsRatio);
        }

        public static string GetTimeSpanAsText()
        {
            return TimeSpanToText(GetTimeSpan());
        }

        public static string TimeSpanToText(TimeSpan timeSpan)
        {
            return $"Day {Day:00}, Hour {timeSpan.Hours:00}:{timeSpan.Minutes:00}";
        }

        public static float GetGameplayDay()
        {
            return Day + GetPartOfGameplayDayRounded(4);
        }

        /// <summary>
        /// Seconds are ignored. Example: 18:30 gives 18/24 + 30/1440 = 0.7708 at four digits, so
        /// GetGameplayDay on day 3 returns 3.7708.
        /// </summary>
        public static float GetPartOfGameplayDayRounded(int roundDigits)
        {
            var timeSpan = GetTimeSpan();

            return (float)Math.Round(timeSpan.Hours / 24f + timeSpan.Minutes / MinutesPerDay, roundDigits);
        }
    }
}
