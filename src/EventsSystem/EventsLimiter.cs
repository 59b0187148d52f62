/*
 * Decides when an event may start by combining a countdown timer with a daily budget of slots. The
 * timer is set to a random span from the configured hour range and counts down by gameplay delta
 * time on each update. It reports readiness once it reaches zero, and callers restart it with
 * ResetTime. Slots are spent by EventRun or by immigrant invites, and each sunset, through the
 * handler subscribed in the constructor, refills them to the daily amount.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace EventsSystem
{
    // контролер таймера и слотов
    // говорит когда пора запускать ивент
    [UsedImplicitly]
    public class EventsLimiter : Controllers.IUpdatable
    {
        /// <summary>
        /// The Min attributes only limit values entered in the Unity inspector, and
        /// MaxHourBetweenEvents has no lower bound at all.
        /// </summary>
        [Serializable]

        public struct Settings
        {
            [Min(0)]
            public int StartingSlotsPerDay;
            [Min(0)]
            public int ImmigrantsSpawnerSlotCost;
            
            [Min(0.1f)]
            public float MinHourBetweenEvents;
            public float MaxHourBetweenEvents;
        }
        
        public float WaitTime {
            get { return _waitTime; }
        } //время ожидания
        /// <summary>
        /// Public and writable from outside, and overwritten with the daily amount at every sunset.
        /// </summary>
        public int AvailableSlots;
        
        private readonly Controllers.Time.TimeController _timeController; // контроллер игрового времени
        private readonly EventSystemConfig _config;
        private float _waitTime; // таймер ожидания 
        private int _slotsPerDay; // количество кредитов в день сколько максимально можно запустить событий 

        public EventsLimiter(EventSystemConfig config, Controllers.Time.TimeController timeController)
        {
            _config = config;
            var settings = config.SlotsSettings;
            AvailableSlots = settings.StartingSlotsPerDay;
            _slotsPerDay = settings.StartingSlotsPerDay;
            _timeController = timeController;
            // From here on, each sunset refills AvailableSlots from _slotsPerDay.
            _timeController.AtSunset+=OnSunset;
            ResetTime();
        }

        public void CustomUpdate()
        {
            // The timer only counts down while it is positive, so it can end slightly below zero
            // after the last frame and stays there until ResetTime or SetWaitTime.
            if (_waitTime > 0) {
                SetWaitTime(_waitTime - Controllers.Time.TimeController.GameplayDeltaTime);
            }
        }

        private void OnSunset()
        {
            // This replaces the remaining slots rather than adding to them, so unused slots don't
            // carry over: with 1 left and 3 per day, the result is 3.
            AvailableSlots = _slotsPerDay;
        }

        public bool TimeToStartEvent() // (нужно ли) готов ли запустить ивент по расчетам
        {
            return _waitTime <= 0;
        }

        public void ResetTime() // сброс таймера ожидания перед запуском
        {
            // The float overload of Random.Range can return either end of the range, and the hour
            // value is passed through ConvertGthToGts before it is stored.
            SetWaitTime(Controllers.Time.TimeController.ConvertGthToGts(UnityEngine.Random.Range(_config.SlotsSettings.MinHourBetweenEvents,_config.SlotsSettings.MaxHourBetweenEvents)));
        }
        
        public void SetWaitTime(float value) // принудительно ставлю таймер в ожидании
        {
            _waitTime = value;
        }

        public bool AreSlotAvailable(EventDraft eventDraft) // проверка количества кредитов на запуск
        {
            // A zero cost passes even when no slots remain.
            if (eventDraft.SlotsCost==0)
            {
                return true;
            }
            // This only checks and doesn't deduct, which is EventRun's job. For example, 3
            // available with cost 2 gives 1, which passes, while cost 4 gives -1, which fails.
            return AvailableSlots - eventDraft.SlotsCost >= 0;
        }
        
        public void EventRun(EventDraft eventDraft) //  запуск ивента, списание кредитов
        {
            // Costs of zero or less leave the slot count unchanged.
            if (eventDraft.SlotsCost <= 0)
            {
                return;
            }

            AvailableSlots -= eventDraft.SlotsCost;
        }

        public void SetSlotsPerDay(int amount) // количество кредитов на следующие сутки
        {

            if (amount < 0)
            {
                Debug.LogError("Slots per day can't be negative");
                return;
            }
            // Only the stored daily amount changes here, and it reaches AvailableSlots at the next
            // sunset.
            _slotsPerDay = amount;
        }

        /// <summary>
        /// Проверка слотов для иммигрантов
        /// </summary>
        public bool CanRunImmigrantInvite()
        {
            // Unlike AreSlotAvailable, this both checks and deducts in one call: with 2 slots and
            // cost 2, it leaves 0 and returns true.
            if (AvailableSlots - _config.SlotsSettings.ImmigrantsSpawnerSlotCost >= 0)
            {
                AvailableSlots -= _config.SlotsSettings.ImmigrantsSpawnerSlotCost;
                return true;
            }
            return false;
        }
    }
}
