/*
 * Builds the time panel UI and hands the time, weather, pause and speed controllers to its clock.
 * Zenject calls the `[Inject]` overload of `Init` to store those dependencies. The inherited
 * `Init` then instantiates the optional weather button and the clock prefab under `parent`, and
 * passes the stored dependencies to the `ClockUI`. `SetClockColor` forwards a night value to that
 * clock once it exists.
 */
using Controllers.Pausing;
using Controllers.Time;
using Controllers.Weather;
using UI.Clock;
using UITools;
using UnityEngine;
using Zenject;

namespace UI
{
    public class TimePanelCanvas : HiddenUIObject
    {
        [SerializeField]
        private TimePanelView timePanelView;
        [SerializeField]
        private Transform parent;

        private TimeController _timeController;
        private WeatherController _weatherController;
        private ClockUI _clockUI;
        private TimeSpeedSetter _timeSpeedSetter;
        private PauseController _pauseController;
        private TimeChangerController _timeChangerController;
        
        private UIConfig _uiConfig;
        
        /// <summary>
        /// The controllers are only stored here; they reach the clock only when the inherited
        /// `Init` runs, which therefore has to come after injection.
        /// </summary>
        [Inject]
        internal void Init(TimeController timeController, WeatherController weatherController, PauseController pauseController, TimeChangerController timeChangerController, TimeSpeedSetter timeSpeedSetter, UIConfig uiConfig)
        {
            _timeController = timeController;
            _weatherController = weatherController;
            _pauseController = pauseController;
            _timeChangerController = timeChangerController;
            _timeSpeedSetter = timeSpeedSetter;
            _uiConfig = uiConfig;
        }

        protected override void Init()
        {
            base.Init();

            // Unity's object truth test skips the weather button when no prefab is assigned.
            if (timePanelView.WeatherBtnPrefab)
            {
                Instantiate(timePanelView.WeatherBtnPrefab, parent);
            }

            var clock = Instantiate(timePanelView.ClockPrefab, parent);
            _clockUI = clock.GetComponent<ClockUI>();

            // The clock prefab may lack a `ClockUI`. In that case it is still instantiated but
            // never initialized, and `SetClockColor` stays a no-op.
            if (_clockUI)
            {
                _clockUI.Init(_timeController, _weatherController, _pauseController, _timeChangerController, _timeSpeedSetter, _uiConfig);
            }
        }

        internal void SetClockColor(float nightValue)
        {
            // Returns until `Init` has produced a `ClockUI`, so calls made earlier are dropped.
            if (_clockUI == null)
            {
                return;
            }
            
            _clockUI.SetColor(nightValue);
        }
    }
}
