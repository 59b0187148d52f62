/*
 * Plays a reminder line after the player has been idle for a set time in a dialogue. It listens to
 * the DialogueManager's line, selection and end events. When a qualifying line plays, a coroutine
 * counts up to the configured interval. It then plays either one of the current dialogue's own
 * reminders or, when the dialogue has none, a generic reminder for the speaker of the last stored
 * line. A line played while the countdown is armed restarts it, and selecting a line or ending the
 * dialogue stops it.
 */
using System.Collections;
using DialogueSystem.Runtime.Core;
using UnityEngine;
using Zenject;
using Language;

namespace TransmissionSystem
{
    public class DialogueReminder : MonoBehaviour
    {
        private GenericReminderContainer _reminderContainer;
        private DialogueManager _dialogueManager;
        private DialogueLine _lastPlayedLine;
        /// <summary>
        /// Index of the last generic reminder picked, handed back to the container on the next
        /// pick; -1 means none yet.
        /// </summary>
        private int _recentGenericReminderIndex = -1;

        private Coroutine reminderCoroutine;
        private float _reminderInterval;
        /// <summary>
        /// Seconds counted toward the interval. It stays put while the object is inactive, so the
        /// countdown can resume from where it was.
        /// </summary>
        private float _intervalTimer = 0;
        private bool _isPlaying;
        private bool _isGeneric;

        #region MonoBehaviour

        /// <summary>
        /// Unity stops coroutines when the object is deactivated, so an armed countdown is started
        /// again here, resuming from _intervalTimer. For an interval of 10 s paused at 4 s, the
        /// reminder fires 6 s after re-enabling.
        /// </summary>
        private void OnEnable()
        {
            if (_isPlaying)
                TryPlayReminder(_lastPlayedLine);
        }

        #endregion

        /// <summary>
        /// Called by Zenject; the event subscriptions and the interval and container from config
        /// all come from this call.
        /// </summary>
        [Inject]
        public void Inject(DialogueManager dialogueManager, TransmissionsSystemConfig config)
        {
            _dialogueManager = dialogueManager;
            _dialogueManager.OnLinePlayed += OnDialougeLinePlayed;
            _dialogueManager.OnDialogueEnded += OnDialogueEnded;
            _dialogueManager.OnDialogueLineSelected += OnDialogueSelected;

            _reminderInterval = config.ReminderInterval;
            _reminderContainer = config.GenericReminderContainer;
        }

        #region Event actions

        private void OnDialougeLinePlayed(DialogueLine line)
        {
            // While a countdown is armed, any played line resets the timer to 0 and restarts the
            // countdown without the filtering below.
            if (_isPlaying)
            {
                _intervalTimer = 0;
                TryPlayReminder(line);
                return;
            }

            if (_dialogueManager.CurrentDialogue == null)
                return;

            // Reminder lines are never stored as the last played line, and lines from the
            // Communicator speaker are stored but do not start a countdown.
            if (line.IsReminder)
                return;

            _lastPlayedLine = line;

            if (_lastPlayedLine.Speaker == SpeakerType.Communicator)
                return;
            
            TryPlayReminder(_lastPlayedLine);
        }

        /// <summary>
        /// Picking a line cancels the pending reminder and cuts off the text currently being
        /// printed.
        /// </summary>
        private void OnDialogueSelected(DialogueLine line)
        {
            Stop();
            _dialogueManager.DialoguePanel.TextPrinter.InterruptPrint();
        }

        private void OnDialogueEnded(Dialogue dialogue)
        {
            Stop();
        }

        #endregion

        #region Condition check

        private bool CanPlayDialogueReminder(Dialogue dialogue)
        {
            if (dialogue.RemindersCount <= 0)
                return false;
            
            return true;
        }

        private bool CanPlayGenericReminder(string speakerID)
        {
            return _reminderContainer.ContainsSpeaker(speakerID);
        }

        #endregion

        #region Logic

        /// <summary>
        /// A dialogue with at least one reminder of its own takes priority. Generic reminders are
        /// used only if the container has entries for the line's speaker, and _isGeneric records
        /// which kind PlayReminderLine should use.
        /// </summary>
        private void TryPlayReminder(DialogueLine line)
        {
            bool canPlay = false;
            
            if (CanPlayDialogueReminder(_dialogueManager.CurrentDialogue))
            {
                canPlay = true;
                _isGeneric = false;
            }
            else if (line != null && CanPlayGenericReminder(line._speaker))
            {
                canPlay = true;
                _isGeneric = true;
            }
          
            if (!canPlay)
                return;

            _isPlaying = true;
            StartPlayReminder();
        }

        private void StartPlayReminder()
        {
            if (reminderCoroutine != null)
                StopCoroutine(reminderCoroutine);
            
            // Any running countdown is replaced, and the new one starts from the current
            // _intervalTimer rather than from zero.
            reminderCoroutine = StartCoroutine(PlayReminder(_intervalTimer));
        }

        /// <summary>
        /// Adds Time.deltaTime each frame until the interval is reached, then plays the line once;
        /// _isPlaying is left set afterwards.
        /// </summary>
        private IEnumerator PlayReminder(float playTime)
        {
            _intervalTimer = playTime;

            while (_intervalTimer < _reminderInterval)
            {
                _intervalTimer += Time.deltaTime;
                yield return null;
            }

            PlayReminderLine();
        }

        private void PlayReminderLine()
        {
            // The dialogue speed multiplier is set to 1 before the reminder line plays.
            _dialogueManager.SetSpeedMultiplier(1f);
            
            _dialogueManager.PlayReminder(_isGeneric 
                ? GetGenericReminder(_lastPlayedLine._speaker) 
                : GetReminder());
        }
        
        private DialogueLine GetReminder()
        {
            return _dialogueManager.CurrentDialogue.GetRandomReminder();
        }
        
        /// <summary>
        /// The generic reminder's speaker comes from _lastPlayedLine, not from the line that armed
        /// the countdown.
        /// </summary>
        private DialogueLine GetGenericReminder(string speakerId)
        {
            _recentGenericReminderIndex = _reminderContainer.GetRandomReminderIndex(speakerId, _recentGenericReminderIndex);
            var reminderId = _reminderContainer.GetReminderByIndex(speakerId, _recentGenericReminderIndex);

            DialogueLine reminder = new DialogueLine();
            // Builds a fresh DialogueLine from the localized text of the reminder key, using the
            // key as its ID and the speaker id as its speaker.
            reminder.Initialize(LEManager.Get(reminderId, false));
            reminder.ID = reminderId;
            reminder._speaker = speakerId ;
            
            return reminder;
        }

        /// <summary>
        /// Does nothing when no countdown is armed; otherwise it clears the flag, resets the timer
        /// to 0 and stops the coroutine.
        /// </summary>
        private void Stop()
        {
            if (!_isPlaying)
                return;

            _isPlaying = false;
            _intervalTimer = 0;
            
            if (reminderCoroutine != null)
                StopCoroutine(reminderCoroutine);
        }

        #endregion

        public void OnDestroy()
        {
            _dialogueManager.OnLinePlayed -= OnDialougeLinePlayed;
            _dialogueManager.OnDialogueEnded -= OnDialogueEnded;
        }
    }
}
