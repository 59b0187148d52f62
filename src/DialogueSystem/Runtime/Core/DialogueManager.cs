/*
 * Plays a dialogue one line at a time: each line has its tokens replaced, runs its function calls,
 * is printed and voiced, then waits for its voice length or a reading time, scaled by the speed
 * multiplier and held while paused. When a line ends, its next lines whose conditions pass decide
 * what follows: none ends the dialogue, all-player lines become answer buttons, otherwise the
 * first one plays. A version counter, bumped whenever a line is stopped, lets a running line
 * notice it was replaced and quit. Without an active panel, lines run at once with no waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DialogueSystem.Runtime.Core.Text.Patterns;
using DialogueSystem.Runtime.Core.UI;
using UnityEngine;

namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// Plays dialogues line by line: prints each line, plays its voice, runs its function calls on
    /// the registered libraries, waits for it to be spoken, then goes on to the next line or offers
    /// the player's possible answers.
    /// </summary>
    public class DialogueManager
    {
        public const string CityToken = "[[CITY]]";
        public const string ZoneToken = "[[ZONE]]";
        /// <summary>
        /// Used when a line has no voice: 45 characters at 15 per second give 3 seconds, while a
        /// 20-character line is raised from 1.33 to the 2-second minimum.
        /// </summary>
        public const float MinLineSeconds = 2f;
        public const float ReadCharactersPerSecond = 15f;

        private readonly FunctionLibraries _libraries = new FunctionLibraries();
        /// <summary>
        /// Both patterns are registered with the replacer in the constructor, so setting their
        /// values later changes the text of every line shown after that.
        /// </summary>
        private readonly TokenPattern _cityPattern = new TokenPattern(CityToken);
        private readonly TokenPattern _zonePattern = new TokenPattern(ZoneToken);

        private Coroutine _lineRoutine;
        /// <summary>
        /// Bumped by every StopLine; each line routine keeps the value it started with and quits
        /// once the two differ.
        /// </summary>
        private int _lineVersion;
        /// <summary>
        /// True only while a non-reminder line is spoken; it keeps reminders from interrupting and
        /// tells SetDialogue that a line was cut.
        /// </summary>
        private bool _lineInProgress;
        private DialogueLine _spokenLine;
        private float _speedMultiplier = 1f;
        private bool _speedBlocked;
        private bool _paused;
        private int _autoCompleteMaxReminders;
        private int _remindersWhileWaiting;

        public DialogueManager(DialoguePanel dialoguePanel)
        {
            DialoguePanel = dialoguePanel;
            PatternsReplacer.Add(_cityPattern);
            PatternsReplacer.Add(_zonePattern);
        }

        /// <summary>
        /// A line starts playing.
        /// </summary>
        public event Action<DialogueLine> OnPlayLine;

        /// <summary>
        /// A line has been spoken.
        /// </summary>
        public event Action<DialogueLine> OnLinePlayed;

        /// <summary>
        /// The last line of the dialogue starts playing.
        /// </summary>
        public event Action<DialogueLine> OnPlayLastLine;

        /// <summary>
        /// The player chose an answer.
        /// </summary>
        public event Action<DialogueLine> OnDialogueLineSelected;

        public event Action<Dialogue> OnDialogueEnded;

        public DialoguePanel DialoguePanel { get; }

        public IDialogueAudioHandler AudioHandler { get; private set; }

        public PatternsReplacer PatternsReplacer { get; } = new PatternsReplacer();

        public Dialogue CurrentDialogue { get; private set; }

        /// <summary>
        /// While blocked the effective speed is 1, but the last requested speed is kept and comes
        /// back on unblocking.
        /// </summary>
        public float SpeedMultiplier => _speedBlocked ? 1f : _speedMultiplier;

        public bool IsPaused => _paused;

        public void AddFunctionLibrary<T>(T library)
        {
            _libraries.Add(library);
        }

        /// <summary>
        /// Runs a call such as "StartTransmission(radio_02)" on the first library that has a public
        /// method of that name and argument count; returns what it returned.
        /// </summary>
        public object CallFunction(string call)
        {
            return _libraries.Call(call);
        }

        public void SetAudioHandler(IDialogueAudioHandler audioHandler)
        {
            AudioHandler = audioHandler;
            AudioHandler?.SetSpeed(SpeedMultiplier);
        }

        public void SetPlayedCityName(string cityName)
        {
            _cityPattern.Value = cityName;
        }

        public void SetZoneName(string zoneName)
        {
            _zonePattern.Value = zoneName;
        }

        /// <summary>
        /// After this many reminders while answers wait, the first answer is chosen; 0 never does.
        /// </summary>
        public void SetAutoCompleteMaxReminders(int count)
        {
            _autoCompleteMaxReminders = count;
        }

        public void SetSpeedMultiplier(float multiplier)
        {
            // Zero or negative requests reset the speed to normal; every speed change passes the
            // effective value on to the audio handler.
            _speedMultiplier = multiplier > 0f ? multiplier : 1f;
            AudioHandler?.SetSpeed(SpeedMultiplier);
        }

        /// <summary>
        /// Holds the speed at normal until unblocked; requested speeds are kept for then.
        /// </summary>
        public void BlockSpeedChanging()
        {
            _speedBlocked = true;
            AudioHandler?.SetSpeed(SpeedMultiplier);
        }

        public void UnblockSpeedChanging()
        {
            _speedBlocked = false;
            AudioHandler?.SetSpeed(SpeedMultiplier);
        }

        public void Pause()
        {
            _paused = true;
            AudioHandler?.PauseTransmission();
        }

        public void Unpause()
        {
            _paused = false;
            AudioHandler?.UnpauseTransmission();
        }

        public void StopTransmissionBackground()
        {
            AudioHandler?.StopCurrentDialogueLine();
        }

        public void ShowAnswersButtons()
        {
            DialoguePanel?.ShowAnswersButtons();
        }

        public float GetAudioDuration(string id)
        {
            return AudioHandler?.GetDuration(id) ?? 0f;
        }

        public void SetDialogue(Dialogue dialogue)
        {
            // The cut line is taken before StopLine clears the in-progress flag; it is reported as
            // played and, if it had no valid next line in the old dialogue, that dialogue is
            // reported ended before the new one replaces it.
            DialogueLine cutLine = _lineInProgress ? _spokenLine : null;
            StopLine();
            if (cutLine != null)
            {
                OnLinePlayed?.Invoke(cutLine);
                if (NextLines(cutLine).Count == 0)
                {
                    OnDialogueEnded?.Invoke(CurrentDialogue);
                }
            }

            CurrentDialogue = dialogue;
            _remindersWhileWaiting = 0;
        }

        public void Play(Dialogue dialogue)
        {
            if (dialogue == null)
            {
                throw new ArgumentNullException(nameof(dialogue));
            }

            SetDialogue(dialogue);
            PlayLine(dialogue.FirstLine);
        }

        public void PlayLine(DialogueLine line)
        {
            if (line != null)
            {
                StartLine(line, false);
            }
        }

        /// <summary>
        /// Plays a reminder line; afterwards the answers on offer still wait. Nothing happens while a
        /// line of the dialogue is being spoken.
        /// </summary>
        public void PlayReminder(DialogueLine line)
        {
            if (line != null && !_lineInProgress)
            {
                StartLine(line, true);
            }
        }

        /// <summary>
        /// The player chooses an answer.
        /// </summary>
        public void SelectLine(DialogueLine line)
        {
            DialoguePanel?.HideAnswersButtons();
            DialoguePanel?.ClearDialogOptions();
            _remindersWhileWaiting = 0;
            OnDialogueLineSelected?.Invoke(line);
            PlayLine(line);
        }

        private void StartLine(DialogueLine line, bool reminder)
        {
            StopLine();
            // Without an active panel no coroutine is started, so the routine is stepped to its
            // end here; its waiting loop is skipped and any following lines start within the same
            // call.
            bool wait = DialoguePanel != null && DialoguePanel.isActiveAndEnabled;
            IEnumerator routine = LineRoutine(line, reminder, wait, _lineVersion);
            if (wait)
            {
                _lineRoutine = DialoguePanel.StartCoroutine(routine);
            }
            else
            {
                while (routine.MoveNext())
                {
                }
            }
        }

        private void StopLine()
        {
            _lineVersion++;
            _lineInProgress = false;
            if (_lineRoutine != null && DialoguePanel != null)
            {
                DialoguePanel.StopCoroutine(_lineRoutine);
            }

            _lineRoutine = null;
        }

        /// <summary>
        /// Ends early, without going on, when another line starts or the line is stopped (version
        /// changed); without waiting the line counts as spoken at once.
        /// </summary>
        private IEnumerator LineRoutine(DialogueLine line, bool reminder, bool wait, int version)
        {
            // Reminders leave the in-progress flag off, so they do not block later reminders and
            // are not reported as cut lines.
            _lineInProgress = !reminder;
            _spokenLine = line;
            line.SetShownText(PatternsReplacer.Replace(line.Text));
            OnPlayLine?.Invoke(line);
            // Actions run before anything is printed; one may start another line or dialogue,
            // which bumps the version and ends this routine at the check below.
            foreach (string call in line.Actions)
            {
                CallFunction(call);
            }

            if (version != _lineVersion)
            {
                yield break;
            }

            // Next lines are found, and their conditions called, before printing, so
            // OnPlayLastLine can fire as the last line starts; reminders skip this and have no
            // next lines.
            List<DialogueLine> next = reminder ? null : NextLines(line);
            if (next != null && next.Count == 0)
            {
                OnPlayLastLine?.Invoke(line);
            }

            DialoguePanel?.TextPrinter.Print(line.GetText(), SpeedMultiplier);
            AudioHandler?.PlayDialogueLine(line);

            float duration = GetAudioDuration(line.ID);
            if (duration <= 0f)
            {
                duration = Mathf.Max(MinLineSeconds, line.GetText().Length / ReadCharactersPerSecond);
            }

            for (float spoken = 0f; wait && spoken < duration;)
            {
                yield return null;
                if (version != _lineVersion)
                {
                    yield break;
                }

                if (!_paused)
                {
                    // At multiplier 2 a 3-second line takes 1.5 real seconds; while paused it does
                    // not advance.
                    spoken += Time.deltaTime * SpeedMultiplier;
                }
            }

            if (version != _lineVersion)
            {
                yield break;
            }

            // The handle is cleared first so that StopLine, reached again when GoOn starts the
            // next line from inside this routine, does not stop the coroutine that is still
            // running.
            _lineRoutine = null;
            _lineInProgress = false;
            OnLinePlayed?.Invoke(line);
            if (reminder)
            {
                AfterReminder();
            }
            else
            {
                GoOn(next);
            }
        }

        private void AfterReminder()
        {
            _remindersWhileWaiting++;
            // With a maximum of 3, the third reminder while answers are shown clicks the first
            // option, selecting it as the player would; SelectLine then resets the count.
            if (_autoCompleteMaxReminders > 0 && _remindersWhileWaiting >= _autoCompleteMaxReminders
                && DialoguePanel != null && DialoguePanel.Options.Count > 0)
            {
                DialoguePanel.Options[0].Click();
            }
        }

        private void GoOn(List<DialogueLine> next)
        {
            if (next.Count == 0)
            {
                // CurrentDialogue is cleared before the event, so a handler may start another
                // dialogue without it being overwritten afterwards.
                Dialogue ended = CurrentDialogue;
                CurrentDialogue = null;
                OnDialogueEnded?.Invoke(ended);
                return;
            }

            // Answers are offered only when every next line is the player's and there is a panel;
            // otherwise only the first next line plays.
            if (next.TrueForAll(line => line.Speaker == SpeakerType.Main) && DialoguePanel != null)
            {
                DialoguePanel.ClearDialogOptions();
                foreach (DialogueLine answer in next)
                {
                    // Each button's lambda captures its own answer, as a foreach variable is new
                    // on each pass.
                    DialoguePanel.CreateDialogueOptionObject(answer).AssignActionToBtn(() => SelectLine(answer));
                }

                ShowAnswersButtons();
                return;
            }

            PlayLine(next[0]);
        }

        private List<DialogueLine> NextLines(DialogueLine line)
        {
            var next = new List<DialogueLine>();
            foreach (string id in line.Next)
            {
                DialogueLine candidate = CurrentDialogue?.GetLine(id);
                if (candidate == null)
                {
                    Debug.LogWarning($"Dialogue line {line.ID}: next line {id} not found");
                }
                else if (string.IsNullOrEmpty(candidate.Condition) || !(CallFunction(candidate.Condition) is bool met) || met)
                {
                    next.Add(candidate);
                }
            }

            return next;
        }
    }
}
