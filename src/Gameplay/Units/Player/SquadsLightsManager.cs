/*
 * Turns every squad's lights off for Day and on for Night. Initialize applies the current time of
 * day once, then subscribes to the static TimeController.OnTimeOfDayChanged event. The handler
 * acts only when the type differs from the last one applied. Other types leave the lights as they
 * are but are still recorded as the last type.
 */
using Controllers.Time;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class SquadsLightsManager : IInitializable
    {
        private TimeController _timeController;
        private SquadsController _squadsController;
        /// <summary>
        /// Holds the enum default until Initialize applies the first time of day.
        /// </summary>
        private TimeOfDayType lastTimeOfDayType;

        public SquadsLightsManager(TimeController timeController, SquadsController squadsController)
        {
            _timeController = timeController;
            _squadsController = squadsController;
        }
        
        public void Initialize()
        {
            AdjustLightsToTimeOfDay(_timeController.ActiveTimeOfDay);
            TimeController.OnTimeOfDayChanged += OnTimeOfDayChanged;
        }

        private void OnTimeOfDayChanged(TimesOfDayContainer.TimeOfDay currentTimeOfDay)
        {
            // Repeated events carrying the same type do not touch the lights again.
            if (currentTimeOfDay.TimeOfDayType != lastTimeOfDayType)
            {
                AdjustLightsToTimeOfDay(currentTimeOfDay);
            }
        }

        private void AdjustLightsToTimeOfDay(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            if (timeOfDay.TimeOfDayType == TimeOfDayType.Day)
            {
                SwitchOffLights();
            }
            else if (timeOfDay.TimeOfDayType == TimeOfDayType.Night)
            {
                SwitchOnLights();
            }
            
            lastTimeOfDayType = timeOfDay.TimeOfDayType;
        }

        private void SwitchOnLights()
        {
            // Walks squad indexes from the static AllSquadCount minus one down to zero.
            for (int i = SquadsController.AllSquadCount - 1; i >= 0; i--)
            {
                _squadsController.GetSquadByIdx(i).LightsController.TurnOnSquadLights();
            }
        }
        
        private void SwitchOffLights()
        {
            for (int i = SquadsController.AllSquadCount - 1; i >= 0; i--)
            {
                _squadsController.GetSquadByIdx(i).LightsController.TurnOffSquadLights();
            }
        }
    } 
}
