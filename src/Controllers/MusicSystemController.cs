/*
 * Turns gameplay events into music state. The constructor only stores its dependencies and waits
 * for the game start event. At start it creates the state provider, subscribes to time of day,
 * fight tension and visible-enemy changes, clears the voice cut parameter and applies the current
 * time of day. The handlers use the provider, so they only work after game start. Dispose removes
 * every subscription, and removing a handler that was never added has no effect.
 */
using System;
using Audio;
using Controllers.Time;
using Controllers.Weather;
using ZenjectExtensions.Installers;

namespace Controllers
{
    public class MusicSystemController : IDisposable
    {
        /// <summary>
        /// Left null until game start creates it, which is why it is not readonly.
        /// </summary>
        private MusicStateProvider    _musicStateProvider;
        private readonly FightTensionTimer    _fightTensionTimer;
        private readonly EnemyVisibilityCounter _enemyVisibilityCounter;
        private readonly TimeController       _timeController;
        private readonly WeatherController    _weatherController;

        private const string LoseParameter = "LoseParameter";
        private const string RvoiceCutParameter = "RvoiceCutParameter";

        public MusicSystemController(FightTensionTimer fightTensionTimer,
                                     EnemyVisibilityCounter enemyVisibilityCounter,
                                     TimeController timeController,
                                     WeatherController weatherController
        )
        {
            _fightTensionTimer    = fightTensionTimer;
            _enemyVisibilityCounter = enemyVisibilityCounter;
            _timeController       = timeController;
            _weatherController    = weatherController;

            GameInitializer.OnGameStart += StartGameplayMusic;
        }

        private void StartGameplayMusic()
        {
            _musicStateProvider = new MusicStateProvider(_weatherController);

            TimeController.OnTimeOfDayChanged   += HandleTimeOfDayChanged;
            _fightTensionTimer.OnTensionUpdated   += HandleFightTensionUpdated;
            _enemyVisibilityCounter.OnVisibleEnemiesCountChanged += HandleHordeVisibilityCountChanged;
            
            // Sets the voice cut back to 0 at start, so voices silenced earlier by
            // SilentAllRvoices play again.
            FmodHelper.SetGlobalIntParam(RvoiceCutParameter, 0);
            
            // The event only fires when the time of day changes, so the current value is applied
            // once here.
            HandleTimeOfDayChanged(_timeController.ActiveTimeOfDay);
        }

        public void Dispose()
        {
            GameInitializer.OnGameStart -= StartGameplayMusic;
            TimeController.OnTimeOfDayChanged   -= HandleTimeOfDayChanged;
            _fightTensionTimer.OnTensionUpdated   -= HandleFightTensionUpdated;
            _enemyVisibilityCounter.OnVisibleEnemiesCountChanged -= HandleHordeVisibilityCountChanged;
            
            // The null check covers a Dispose that runs before the game ever started.
            _musicStateProvider?.Dispose();
        }

        private void HandleTimeOfDayChanged(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            // Time of day types other than Day and Night leave the music state as it is.
            switch (timeOfDay.TimeOfDayType)
            {
                case TimeOfDayType.Day:
                    _musicStateProvider.SetDay();
                    break;
                case TimeOfDayType.Night:
                    _musicStateProvider.SetNight();
                    break;
            }
        }
        
        private void HandleFightTensionUpdated(bool isInFightTension)
        {
            _musicStateProvider.SetFightStatus(isInFightTension);
        }

        private void HandleHordeVisibilityCountChanged(int count)
        {
            // The count is reduced to a flag: 3 visible enemies gives true, 0 gives false.
            _musicStateProvider.SetVisibleHordeStatus(count > 0);
        }

        public void SilentAllRvoices()
        {
            FmodHelper.SetGlobalIntParam(RvoiceCutParameter, 1);
        }
        
        public void PlayLoseSound() 
        {
            FmodHelper.SetGlobalIntParam(LoseParameter, 1);
        }
    }
}
