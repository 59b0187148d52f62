/*
 * Drives global FMOD music parameters from game state. The constructor subscribes to weather
 * changes and starts the single music track event. That event keeps playing while TrackNoParameter
 * selects which track it plays and TensionParameter sets how intense it is. SetDay, SetNight and
 * weather changes set the track number, while horde visibility, fights and time of day feed
 * SetTensionParam. Dispose unsubscribes and stops the track immediately.
 */
using System;
using Controllers.Weather;
using FMOD.Studio;
using JetBrains.Annotations;

namespace Audio
{
    [UsedImplicitly]
    public class MusicStateProvider : IDisposable
    {
        const string TrackEventPath = "Music/Track3";
        const string MegaStormAmbienceEventPath = "Ambiences/AMB_MegastormAmbience";
        
        const string MusicDayTypeParameter = "MusicDayTypeParameter";
        const string TrackNoParameter = "TrackNoParameter";
        const string TensionParameter = "TensionParameter";

        readonly WeatherController _weatherController;

        bool _isHordeVisible;
        bool _inFightTension;
        bool _isDayTime;

        EventInstance _trackInstance;
        EventInstance _megaStormAmbienceInstance;
        
        /// <summary>
        /// Starts at NigthTrackIndex.Two so that the first night flips it to One.
        /// </summary>
        int _nightMusicIndex;
        
        public MusicStateProvider(WeatherController weatherController)
        {
            _weatherController = weatherController;
            _weatherController.OnWeatherChanged += HandleWeatherChanged;
            _trackInstance = FmodHelper.CreateEventInstance(TrackEventPath);
            // The track starts at construction, before any day, night or tension value has been
            // set.
            _trackInstance.start();
            _nightMusicIndex = (int) NigthTrackIndex.Two;
        }

        public void Dispose()
        {
            _weatherController.OnWeatherChanged -= HandleWeatherChanged;
            FmodHelper.StopAndRelease(_trackInstance, STOP_MODE.IMMEDIATE);
        }

        public void SetDay()
        {
            _isDayTime = true;
            FmodHelper.SetGlobalIntParam(TrackNoParameter, DayParamToInt());
            SetTensionParam();
        }

        public void SetNight()
        {
            _isDayTime = false;
            FmodHelper.SetGlobalIntParam(TrackNoParameter, DayParamToInt());
            SetTensionParam();
        }

        void HandleWeatherChanged(WeatherState currentWeather)
        {
            // The passed state is ignored; both flags are read from the controller's current
            // weather.
            var isMegaStorm = _weatherController.CurrentWeather.IsMegaStorm();
            var isSuperMoon = _weatherController.CurrentWeather.IsSuperMoon();
            
            if (isMegaStorm)
            {
                FmodHelper.SetGlobalIntParam(TrackNoParameter, (int) MegastormTrackIndex.One);
                // Each megastorm change creates and starts a fresh ambience instance.
                _megaStormAmbienceInstance = FmodHelper.CreateEventInstance(MegaStormAmbienceEventPath);
                _megaStormAmbienceInstance.start();
            }
            else
            {
                // Any other weather stops the ambience immediately and releases it.
                FmodHelper.StopAndRelease(_megaStormAmbienceInstance, STOP_MODE.IMMEDIATE);
            }

            // Checked after the megastorm branch, so when both flags are set the supermoon track
            // number is the one that remains until SetDay or SetNight overwrites it.
            if (isSuperMoon)
            {
                FmodHelper.SetGlobalIntParam(TrackNoParameter, (int) SupermoonTrackIndex.One);
            }
        }

        public void SetVisibleHordeStatus(bool status)
        {
            _isHordeVisible = status;
            SetTensionParam();
        }

        public void SetFightStatus(bool status)
        {
            _inFightTension = status;
            SetTensionParam();
        }

        /// <summary>
        /// Day tension is only Calm or InFight. Night and megastorm tension can be Calm,
        /// InVisibleArea or InFight, and fighting overrides a visible horde.
        /// </summary>
        void SetTensionParam()
        {
            var tension = MusicTension.Calm;
            // The megastorm check comes first, so a storm uses night-style tension even in
            // daytime. For example, a visible horde with no fight gives InVisibleArea; add a fight
            // and the second assignment turns it into InFight.
            if (_weatherController.CurrentWeather.IsMegaStorm())
            {
                tension = _isHordeVisible ? MusicTension.InVisibleArea : MusicTension.Calm;
                tension = _inFightTension ? MusicTension.InFight : tension;
            }
            else if (_isDayTime)
            {
                tension = _inFightTension ? MusicTension.InFight : MusicTension.Calm;
            }
            else
            {
                tension = _isHordeVisible ? MusicTension.InVisibleArea : MusicTension.Calm;
                tension = _inFightTension ? MusicTension.InFight : tension;
            }
            
            FmodHelper.SetGlobalIntParam(TensionParameter, (int) tension);
        }

        int DayParamToInt()
        {
            if (_isDayTime)
            {
                return (int) DayTrackIndex.One;
            }

            // Each night call flips the index. Starting from Two, the first night returns One, the
            // next Two, then One again. Day calls leave the index unchanged.
            _nightMusicIndex = _nightMusicIndex == (int) NigthTrackIndex.One 
                ? (int) NigthTrackIndex.Two 
                : (int) NigthTrackIndex.One;
            
            return _nightMusicIndex;
        }
    }
}
