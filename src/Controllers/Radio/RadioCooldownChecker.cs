/*
 * Keeps per-message radio cooldowns in two time bases. Construct runs on Zenject injection and
 * registers only messages with a nonzero GTS delay or a nonzero RTS delay. A GTS message gets a
 * timer that Update ticks; an RTS message gets a last-pass timestamp of 0. Unregistered messages
 * always pass. Both checks start a new cooldown whenever they return true.
 */
using System.Collections.Generic;
using Radio;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;

namespace Controllers.Radio
{
    public class RadioCooldownChecker : MonoBehaviour
    {
        /// <summary>
        /// GTS timers run down by gameplay delta time, so they stop while paused and run faster at
        /// higher speeds.
        /// </summary>
        private readonly Dictionary<RadioMessage, RadioCooldownTimer> _radioMessagesGTSTimers = new();
        private readonly Dictionary<RadioMessage, float> _radioMessagesRTSTime = new();
        private readonly List<RadioCooldownTimer> _timers = new();
        private RadioMessages _radioMessages;

        [Inject]
        public void Construct(RadioMessages radioMessages)
        {
            _radioMessages = radioMessages;

            foreach (var radioMessage in _radioMessages.listRadioMessages)
            {
                if (radioMessage.delayBetweenMessagesGTS != 0)
                {
                    var radioCooldownTimer = new RadioCooldownTimer();
                    _timers.Add(radioCooldownTimer);
                    // Dictionary.Add throws if the same message is listed twice.
                    _radioMessagesGTSTimers.Add(radioMessage, radioCooldownTimer);
                }

                if (radioMessage.delayBetweenMessagesRTS != 0)
                {
                    _radioMessagesRTSTime.Add(radioMessage, 0);
                }
            }
        }

        private void Update()
        {
            foreach (var timer in _timers)
            {
                timer.UpdateTimer();
            }
        }

        public bool CheckAndMarkGTSCooldown(RadioMessage radioMessage)
        {
            if (!_radioMessagesGTSTimers.ContainsKey(radioMessage))
            {
                return true;
            }

            var cooldownTimer = _radioMessagesGTSTimers[radioMessage];

            if (cooldownTimer.IsCooldownEnded)
            {
                cooldownTimer.Reset(radioMessage.delayBetweenMessagesGTS);
                return true;
            }

            return false;
        }

        public bool CheckAndMarkRTSCooldown(RadioMessage radioMessage)
        {
            if (!_radioMessagesRTSTime.ContainsKey(radioMessage))
            {
                return true;
            }

            // Example: delay 30 and last pass at 100; at 125 it fails, at 131 it passes and stores
            // 131. A stored 0 always passes.
            if (_radioMessagesRTSTime[radioMessage] == 0 ||
                UnityEngine.Time.time - _radioMessagesRTSTime[radioMessage] > radioMessage.delayBetweenMessagesRTS)
            {
                _radioMessagesRTSTime[radioMessage] = UnityEngine.Time.time;
                return true;
            }

            return false;
        }
    }
}
