/*
 * Plays radio messages and decides which one may interrupt another. TellOnRadio runs a message
 * through the two RadioCooldownChecker checks and a priority test against the message still marked
 * as playing. A blocked lower-priority message is only written to the transmission log. An
 * accepted one becomes current, plays its voice clip or a mumble, is shown and logged when it uses
 * the radio bar, and then runs its optional action. Tick counts the display time down with Unity
 * frame time, not the gameplay multiplier, and clears the current message when the time runs out.
 */
using Audio;
using Core;
using JutsuGamesConfig.Runtime;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;
using Radio;
using DialogueSystem.Runtime.Core;
using TransmissionSystem;
using TransmissionSystem.UI;

namespace Controllers.Radio
{
    public class RadioController : ITickable
    {
        /// <summary>
        /// Seconds used when the played clip does not report a positive Duration.
        /// </summary>
        public const float DefaultDuration = 1.5f;

        private RadioCooldownChecker _radioCooldownChecker;

        private readonly TransmissionCanvas _transmissionCanvas;
        private readonly TransmissionLogHolder _transmissionLogHolder;

        private readonly FmodRvoicePlayer _fmodRvoicePlayer;
        private readonly SpeakerMumbleProvider _mumbleProvider;

        private RadioMessage _currentPlayingMessage;
        private float _timeToFinishRadioMessage;

        public RadioController(RadioMessages radioMessages, TransmissionCanvas transmissionCanvas,
            RadioCooldownChecker radioCooldownChecker, TransmissionLogHolder transmissionLogHolder,
            SpeakerMumbleProvider mumbleProvider, CoroutineRunner coroutineRunner)
        {
            _transmissionCanvas = transmissionCanvas;
            _radioCooldownChecker = radioCooldownChecker;
            _transmissionLogHolder = transmissionLogHolder;
            _mumbleProvider = mumbleProvider;

            _fmodRvoicePlayer = new FmodRvoicePlayer();
            _fmodRvoicePlayer.Init(radioMessages, coroutineRunner);
        }

        public void TellOnRadio(RadioTellingInfo radioTellingInfo)
        {
            // Messages sent before the game starts are dropped, not queued.
            if (!ZenjectExtensions.Installers.GameInitializer.IsGameStarted)
            {
                return;
            }

            var radioMessage = radioTellingInfo.RadioMessage;

            // Each check also starts its cooldown when it passes. A message that passes GTS but
            // then fails RTS has still used up its GTS window.
            if (!_radioCooldownChecker.CheckAndMarkGTSCooldown(radioMessage))
            {
                return;
            }

            if (!_radioCooldownChecker.CheckAndMarkRTSCooldown(radioMessage))
            {
                return;
            }

            // Only a strictly higher priority on the current message blocks the new one; an equal
            // or higher incoming priority replaces it.
            if (_currentPlayingMessage && _currentPlayingMessage.priorityInRadio > radioMessage.priorityInRadio)
            {
                if (radioMessage.useRadioBar)
                {
                    SaveRadioMessageToTransmissionLog(radioTellingInfo);
                }

                return;
            }

            SetCurrentPlayingMessage(radioMessage);

            var soundInfo = PlayRadioTransmissionClip(radioMessage);

            // Example: showingTimeRTS 4 and a 2.5 s clip give 4; no positive clip duration and
            // showingTimeRTS 1 give 1.5.
            var duration = Mathf.Max(radioMessage.showingTimeRTS,
                soundInfo.Duration > 0 ? soundInfo.Duration : DefaultDuration);
            // This duration also drives Tick, so the priority lock lasts as long as the message is
            // shown.
            _timeToFinishRadioMessage = duration;

            if (radioMessage.useRadioBar)
            {
                _transmissionCanvas.ShowCloudRadioMessage(radioTellingInfo, duration);
                SaveRadioMessageToTransmissionLog(radioTellingInfo);
            }

            radioTellingInfo.RadioAction?.Invoke();
        }

        private void SetCurrentPlayingMessage(RadioMessage radioMessage)
        {
            _currentPlayingMessage = radioMessage;
        }

        private void ResetCurrentPlayingMessage()
        {
            SetCurrentPlayingMessage(null);
        }

        private FmodSoundInfo PlayRadioTransmissionClip(RadioMessage radioMessage)
        {
            if (_fmodRvoicePlayer.HasSound(radioMessage))
            {
                var soundInfo = _fmodRvoicePlayer.PlayRvoice(radioMessage);
                return soundInfo;
            }

            PlayMumbling(radioMessage);
            return default;
        }

        private void PlayMumbling(RadioMessage radioMessage)
        {
            FmodHelper.PlayOneShot(
                FmodHelper.GetEventPath(_mumbleProvider.GetRadioMumbleFMOD(
                    radioMessage.npcSpeakerType.ToString(), SpeakerDialogLengthType.Medium)));
        }

        private void SaveRadioMessageToTransmissionLog(RadioTellingInfo radioTellingInfo)
        {
            _transmissionLogHolder.UpdateTransmissionLog(radioTellingInfo);
            _transmissionLogHolder.SaveTransmissionLog();
        }

        public void Tick()
        {
            if (_timeToFinishRadioMessage <= 0)
            {
                return;
            }

            _timeToFinishRadioMessage -= UnityEngine.Time.deltaTime;
            if (_timeToFinishRadioMessage <= 0)
            {
                ResetCurrentPlayingMessage();
            }
        }
    }
}
