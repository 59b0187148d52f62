/*
 * Decides when a run ends and plays the end sequence. Three kinds of trigger lead to
 * PlayEndgameSequence. The first is HandleHqFallen. The second is a citizen-count check that finds
 * no workers and no active soldiers. The third is the end of the prologue stage or an unexpected
 * day number, both reported as EndOfPreAlpha. The first trigger wins, since _isGameOver blocks
 * later ones. The sequence disables events, hides panels, transmissions and gameplay UI, and
 * switches input to an empty controller. After a 7-second wait it silences voices, pauses for the
 * summary, shows the summary panel and raises OnFail.
 */
using System;
using System.Collections;
using Controllers.Pausing;
using Controllers.Time;
using Core;
using DialogueSystem.Runtime.Core;
using EventsSystem;
using GameInput;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Player.Workers;
using ScriptableObjectScripts.Radio;
using TransmissionSystem;
using UI;
using UI.InfoPanels;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class GameOverController : IDisposable
    {
        /// <summary>
        /// EndOfPreAlpha goes through the same path as real failures, so OnFail listeners and the
        /// summary panel receive it as a reason too.
        /// </summary>
        public enum FailReason
        {
            AllDead,
            HqFallen,
            EndOfPreAlpha,
        }

        public event Action<FailReason> OnFail;
        private readonly PauseController _pauseController;
        private readonly KeyboardControllersManager _keyboardControllersManager;
        private readonly GameplayUiManager _gameplayUiManager;
        private readonly EventsSystemController _eventsSystemController;
        private readonly InfoPanelController _infoPanelController;
        private readonly GameSummaryPanel _gameSummaryPanel;
        private readonly TransmissionManager _transmissionManager;
        private readonly SignalBus _signalBus;
        private readonly TimeController _timeController;
        private readonly MusicSystemController _musicSystemController;

        /// <summary>
        /// These fields are injected after the constructor runs, so they are not yet set during
        /// construction. Handlers that use them, such as the citizen-count check, depend on that
        /// injection having finished.
        /// </summary>
        [Inject] private SquadsCreator _squadsCreator;
        [Inject] private SquadsController _squadsController;
        [Inject] private CoroutineRunner _coroutineRunner;

        private const float DelayTime = 7f;
        /// <summary>
        /// This WaitForSeconds is created once and reused. It counts scaled Unity time, so the 7
        /// seconds stretch or stall if Time.timeScale changes.
        /// </summary>
        private WaitForSeconds _endGamePanelShowDelay;
        private FailReason _currentFailReason;
        private bool _isGameOver;
        private readonly WorkersRadio _workersRadio;

        public GameOverController(
            PauseController pauseController,
            GameplayUiManager gameplayUiManager,
            KeyboardControllersManager keyboardControllersManager,
            TransmissionManager transmissionManager,
            EventsSystemController eventsSystemController,
            InfoPanelController infoPanelController,
            GameSummaryPanel gameSummaryPanel,
            SignalBus signalBus,
            DialogueManager dialogueManager,
            TimeController timeController,
            MusicSystemController musicSystemController, 
            WorkersRadio workersRadio)
        {
            _pauseController = pauseController;
            _gameplayUiManager = gameplayUiManager;
            _keyboardControllersManager = keyboardControllersManager;
            _transmissionManager = transmissionManager;
            _eventsSystemController = eventsSystemController;
            _infoPanelController = infoPanelController;
            _gameSummaryPanel = gameSummaryPanel;
            _signalBus = signalBus;
            _timeController = timeController;
            _musicSystemController = musicSystemController;
            _workersRadio = workersRadio;
            
            // Hooking in the constructor means the checks begin as soon as the container creates
            // this object.
            _timeController.OnDayChanged += OnDayChanged;
            // All three signals lead to the same parameterless check, since Zenject's SignalBus
            // accepts handlers without a signal argument.
            signalBus.Subscribe<SoldiersAmountChangedSignal>(HandleCitizensCountChanged);
            signalBus.Subscribe<WorkersAmountChangedSignal>(HandleCitizensCountChanged);
            signalBus.Subscribe<SquadStateChangedSignal>(HandleCitizensCountChanged);
            
            InitAppStageFinishHandler(dialogueManager);

            _endGamePanelShowDelay = new WaitForSeconds(DelayTime);
        }
        
        public void Dispose()
        {
            _timeController.OnDayChanged -= OnDayChanged;
            _signalBus.Unsubscribe<SoldiersAmountChangedSignal>(HandleCitizensCountChanged);
            _signalBus.Unsubscribe<WorkersAmountChangedSignal>(HandleCitizensCountChanged);
            _signalBus.Unsubscribe<SquadStateChangedSignal>(HandleCitizensCountChanged);
        }

        private void OnDayChanged(int newDay)
        {
            // The run ends only when the day passed with the event differs from
            // TimeController.Day; an error is logged first. When the two agree, nothing happens.
            if (newDay != TimeController.Day)
            {
                Debug.LogError("Incorrect!");
                EndVersion();
            }
        }

        private void InitAppStageFinishHandler(DialogueManager dialogueManager)
        {
            // Creates a new scene GameObject carrying the stage handler. It is subscribed before
            // Init, so a finish reported during Init still reaches StageFinished.
            ApplicationStageFinishHandler applicationStageFinishHandler = 
                new GameObject("AppStageFinishHandler").AddComponent<ApplicationStageFinishHandler>();
            applicationStageFinishHandler.OnStagedFinished += StageFinished;
            applicationStageFinishHandler.Init(new PrologueFinishChecker(dialogueManager));
        }

        private void StageFinished(AppStage appStage)
        {
            // Only the prologue stage ends the run; other stages are ignored.
            if (appStage == AppStage.PROLOGUE)
            {
                ShowGameSummaryPanelAfterCall();
            }
        }

        public void HandleHqFallen()
        {
            PlayEndgameSequence(FailReason.HqFallen);
        }

        public void HandleCitizensCountChanged()
        {
            // The non-short-circuit & reads both counts every time, with the same result as &&.
            // For example, 0 workers and 2 active soldiers does not end the run, while 0 and 0
            // does.
            bool IsAllWorkersDead = WorkersController.WorkersCount == 0;
            bool IsSquadAllMenDead = _squadsController.GetActiveSoldiersCount() == 0;

            if (IsAllWorkersDead & IsSquadAllMenDead)
            {
                PlayEndgameSequence(FailReason.AllDead);
            }
        }

        public void ShowGameSummaryPanelAfterCall()
        {
            // The coroutine runs on the shared CoroutineRunner because this class is not a
            // MonoBehaviour.
            _coroutineRunner.StartCoroutine(WaitForEndOfTransmission());
        }

        private IEnumerator WaitForEndOfTransmission()
        {
            // This polls once per frame until no transmission dialogue is active. If none is
            // active at the start, EndVersion runs immediately inside StartCoroutine.
            while (_transmissionManager.ActiveDialogueId != null)
            {
                yield return null;
            }
            EndVersion();
        }

        private void EndVersion()
        {
            PlayEndgameSequence(FailReason.EndOfPreAlpha);
        }

        private void PlayEndgameSequence(FailReason failReason)
        {
            // Once set, _isGameOver is never cleared in this class, so later triggers are ignored
            // and only the first reason is shown.
            if (_isGameOver)
            {
                return;
            }
            _isGameOver = true;
            _currentFailReason = failReason;

            // Events, panels, transmissions, input and gameplay UI are shut down at once, before
            // the delay. The player cannot act during the 7 seconds.
            _eventsSystemController.SetActive(false, false);
            _infoPanelController.HideAllPanels();
            _transmissionManager.HideUI();
            _keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
            _gameplayUiManager.HideAllElements();

            if (failReason == FailReason.HqFallen)
            {
                // Only an HQ loss adds a radio line before the delayed summary.
                _workersRadio.SayHqDown();
            }

            _coroutineRunner.StartCoroutine(ShowEndgamePanelAfterTime(failReason));
        }

        private IEnumerator ShowEndgamePanelAfterTime(FailReason failReason)
        {
            yield return _endGamePanelShowDelay;
            
            ShowGameSummaryPanel(failReason);
        }

        private void ShowGameSummaryPanel(FailReason failReason)
        {
            // Voices are silenced and the game is paused before the panel shows. OnFail is raised
            // last, once the panel is up.
            _musicSystemController.SilentAllRvoices();
            _pauseController.PauseGameSummary();
            _gameSummaryPanel.ShowPanel(failReason);
            OnFail?.Invoke(failReason);
        }
    }
}
