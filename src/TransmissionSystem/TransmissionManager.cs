/*
 * Runs radio transmissions, which are dialogues loaded from XML files in the streaming-assets
 * Transmissions folder, playing one at a time; requests made while one is active are queued and
 * started from Update once it ends. A start goes through StartTransmissionCoroutine, which sets
 * ActiveDialogueId and runs a coroutine that loads the file, forces normal time speed, plays an
 * interference sound under an incoming-call cloud, then opens the panel. Clicking push-to-talk or
 * the cloud during that wait skips ahead. ResetActiveTransmission clears the id so the queue can
 * move on. With nothing active, push-to-talk toggles a log view listing the unlocked broadcast
 * dialogues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Audio;
using Cameras;
using Controllers;
using Controllers.Pausing;
using Controllers.Time;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Data;
using FMODUnity;
using GameInput;
using Gameplay.MapLayers;
using Gameplay.Research.UI;
using Gameplay.Units.Cursors;
using Gameplay.Units.Interfaces;
using Gameplay.Weather.UI;
using JetBrains.Annotations;
using MapEssentials;
using TransmissionSystem.UI;
using UI;
using UI.Clock;
using UI.Tooltips;
using UI.TransmissionLogLogic;
using UnityEngine;
using Zenject;
using ZenjectExtensions.Installers;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using static SaveHandler;

namespace TransmissionSystem
{
public class TransmissionManager : MonoBehaviour
{
    [Inject] private AmbientHandler _ambientHandler;
    
    [Inject] private SoundEffectsHandler _soundEffectsHandler;

    [Inject] private TransmissionCanvasAnimator _transmissionCanvasAnimator;

    [Inject] private RadioInterferencesContainer _interferences;
    [Inject] private InfoPanelController _infoPanelController;
    [Inject] private GameplayUiManager _gameplayUiManager;
    [Inject] private TimeSpeedSetter _timeSpeedSetter;
    [Inject] private TimeChangerController _timeChangerController;

    private Controllers.Pausing.PauseController _pauseController;
    [Inject] private Language.LEManager _leManager;
    [Inject] private ResearchCanvas _researchCanvas;
    [Inject] private WeatherPanelCanvas _weatherCanvas;
    [Inject] private TransmissionsSystemConfig _transmissionsSystemConfig;

    private TransmissionCanvas _transmissionCanvas;

    /// <summary>
    /// Broadcast dialogues loaded by LoadBroadcasts and reused by ShowLog; entries are kept unique
    /// by Dialogue.ID.
    /// </summary>
    private readonly List<Dialogue.Loader.Result> _broadcastTransmissions = new();

    private DialogueManager _dialogueManager;
    private Dialogue.Loader _loader;
    private KeyboardControllersManager _keyboardControllersManager;
    private TransmissionLogHolder _transmissionLogHolder;
    [Inject] private Map _map;
    [Inject] private GameCustomization.GameCustomize _customize;
    private ViewLayersController _viewLayersController;

    /// <summary>
    /// Prefix that marks a transmission as a broadcast; GetBroadcastIds matches it on file names
    /// and CheckIsTransmissionUnlocked on content ids.
    /// </summary>
    public const string BroadcastsPrefix = "outtrans";

    /// <summary>
    /// One XML file per transmission, named by its id, e.g. id "call_07" maps to
    /// Transmissions/call_07.xml.
    /// </summary>
    public static readonly string TransmissionsFolder = Application.streamingAssetsPath + "/Transmissions";

    /// <summary>
    /// Requests made while a dialogue is active; Update starts them in arrival order, at most one
    /// per frame and only when the manager is free.
    /// </summary>
    private readonly Queue<TransmissionInfo> _transmissionQueue = new();

    /// <summary>
    /// Set by Pause and Unpause; the start coroutine waits on it before and after the interference
    /// sound.
    /// </summary>
    private bool _isPaused;

    private Coroutine _transmissionCoroutine;
    /// <summary>
    /// Hold the speaker and loaded dialogue between the coroutine and ShowPanelAfterDelay, which
    /// the click handlers can also call after stopping the coroutine.
    /// </summary>
    private Transform _speakerTransform;
    private Dialogue.Loader.Result _result;

    /// <summary>
    /// Non-null from the start of a transmission or broadcast until ResetActiveTransmission; while
    /// set, new requests are queued and push-to-talk won't open the log.
    /// </summary>
    public string ActiveDialogueId { get; private set; }

    private string _incomingCallLabel;
    /// <summary>
    /// Wait in seconds for the incoming-call sound when Unity audio is disabled and FMOD plays it
    /// instead of a clip.
    /// </summary>
    private const float CallInterferenceLength = 3.182f;
    private WaitForSeconds _waitForCallInterference;
    private Audio.AudioManager _audioManager;
    private SelectableSeeker _selectableSeeker;

    /// <summary>
    /// Static, so OnDestroy sets it to null to drop its subscribers along with this instance.
    /// </summary>
    public static event Action OnMakeBroadcast;
    public event Action<string> TransmissionStarted;
    /// <summary>
    /// True only when the coroutine itself forced normal time speed; OnTransmissionClosed reads it.
    /// </summary>
    private bool _shouldChangeTimeSpeedBack;
    /// <summary>
    /// Open between showing the incoming-call cloud and opening the panel; inside this window a
    /// push-to-talk or cloud click skips the rest of the wait.
    /// </summary>
    private bool _canInterruptCloudStartingTransmission;

    /// <summary>
    /// Zenject runs method injection after field injection, so the [Inject] fields above are
    /// already set here; the subscriptions made here are undone in OnDestroy.
    /// </summary>
    [Inject]
    public void Inject(
        TransmissionCanvas transmissionCanvas,
        DialogueManager dialogueManager,
        Audio.AudioManager audioManager,
        TimeChangerController timeChanger,
        Controllers.Pausing.PauseController pauseController,
        KeyboardControllersManager keyboardControllersManager,
        TransmissionLogHolder transmissionLogHolder,
        ViewLayersController viewLayersController
    )
    {
        GameInitializer.OnGameStart += ShowTransmissionCanvas;

        _transmissionCanvas = transmissionCanvas;
        _audioManager = audioManager;
        _dialogueManager = dialogueManager;
        _pauseController = pauseController;
        _keyboardControllersManager = keyboardControllersManager;
        _transmissionLogHolder = transmissionLogHolder;
        _dialogueManager.OnPlayLastLine += OnTransmissionEnded;
        _dialogueManager.OnDialogueEnded += _transmissionLogHolder.SaveTransmissionLog;
        _dialogueManager.OnLinePlayed += _transmissionLogHolder.UpdateTransmissionLog;
        _transmissionCanvas.PushToTalkBtn.OnPointerClickAction += OnPushToTalkClicked;
        // Registers this object with the dialogue manager as a function library, which is the
        // route to the UsedImplicitly bool methods below.
        _dialogueManager.AddFunctionLibrary(this);
        // Read once and reused for every incoming-call cloud.
        _incomingCallLabel = Language.LEManager.Get("Radio.rvoice_incoming_transmission");
        _keyboardControllersManager = keyboardControllersManager;
        _viewLayersController = viewLayersController;

        _transmissionCanvas.OnTransmissionClosed += OnTransmissionClosed;
        _transmissionCanvas.TransmissionLogShower.OnShowPositionButtonClicked += HandleShowPositionButtonClicked;
        _transmissionCanvas.TransmissionLogShower.OnChangeGraphicButtonClicked += HandleChangeGraphicButtonClicked;

        _transmissionCanvas.OnDialogueCloudClicked += HandleDialogueCloudClicked;

        // Only logs; the manager keeps working and the log view just shows no broadcast options.
        if (GetBroadcastIds().Count == 0)
        {
            Debug.LogError("There are no broadcast files!");
        }

        // Cached so each FMOD-path wait reuses one instance instead of allocating a new one.
        _waitForCallInterference = new WaitForSeconds(CallInterferenceLength);
        _selectableSeeker = new SelectableSeeker();
    }

    /// <summary>
    /// Field injection has already set _customize, so it can be subscribed to here.
    /// </summary>
    [Inject]
    private void InjectMap(Map map)
    {
        _map = map;
        _map.OnGenerated += OnMapGenerated;
        _customize.OnZoneNameChanged += OnZoneNameChanged;
    }

    private void OnMapGenerated(Map map)
    {
        if (_dialogueManager != null)
        {
            _dialogueManager.SetPlayedCityName(map.CityName);
        }
    }

    private void OnZoneNameChanged(string name)
    {
        _dialogueManager.SetZoneName(name);
    }

    /// <summary>
    /// The loader needs the dialogue manager's audio handler, so it is built here, after injection
    /// has supplied that manager.
    /// </summary>
    private void Start()
    {
        _loader = new Dialogue.Loader(_leManager, _dialogueManager.AudioHandler);
        SaveData.ContentStateController.OnContentStateChanged += CheckIsTransmissionUnlocked;
    }

    public void Pause()
    {
        _dialogueManager.Pause();
        _transmissionCanvas.Pause();
        _isPaused = true;
    }

    public void Unpause()
    {
        _dialogueManager.Unpause();
        _transmissionCanvas.Unpause();
        _isPaused = false;
    }

    public void HideUI()
    {
        _transmissionCanvas.gameObject.SetActive(false);
    }

    private void ShowTransmissionCanvas()
    {
        _transmissionCanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the next queued request once nothing is active and gameplay isn't paused.
    /// ActiveDialogueId is null here, so the start call won't re-queue the entry; if its file is
    /// missing the entry is still dequeued and dropped, so the queue doesn't stall.
    /// </summary>
    private void Update()
    {
        if (ActiveDialogueId != null
            || _transmissionQueue.Count == 0
            || _pauseController.IsGameplayPaused)
        {
            return;
        }

        var obj = _transmissionQueue.Peek();
        StartTransmissionCoroutine(obj.Id, obj.SpeakerTransform);
        _transmissionQueue.Dequeue();
    }

    /// <summary>
    /// Runs on the dialogue's last line: restores player layer switching blocked at start, resets
    /// playback speed to 1 and locks speed changes again.
    /// </summary>
    private void OnTransmissionEnded(DialogueLine arg1)
    {
        _viewLayersController.UnblockPlayerChanging();

        _dialogueManager.BlockSpeedChanging();
        _dialogueManager.SetSpeedMultiplier(1);
    }

    private void UnpauseAfterTransmission()
    {
        _keyboardControllersManager.SetKeyboardController<GameKeysController>();
        _pauseController.UnpausePopup();
    }

    /// <summary>
    /// Prefix test, e.g. "call_07" gives true and "outtrans_02" gives false.
    /// </summary>
    public static bool IsCall(string dialogueId)
    {
        return dialogueId.StartsWith("call");
    }

    /// <summary>
    /// The remaining lines mirror the subscriptions made in Inject, InjectMap and Start.
    /// </summary>
    private void OnDestroy()
    {
        OnMakeBroadcast = null;
        GameInitializer.OnGameStart -= ShowTransmissionCanvas;
        _dialogueManager.OnDialogueEnded -= _transmissionLogHolder.SaveTransmissionLog;
        _dialogueManager.OnLinePlayed -= _transmissionLogHolder.UpdateTransmissionLog;
        _dialogueManager.OnPlayLastLine -= OnTransmissionEnded;
        _transmissionCanvas.PushToTalkBtn.OnPointerClickAction -= OnPushToTalkClicked;

        _transmissionCanvas.OnTransmissionClosed -= OnTransmissionClosed;
        _transmissionCanvas.TransmissionLogShower.OnShowPositionButtonClicked -= HandleShowPositionButtonClicked;
        _transmissionCanvas.TransmissionLogShower.OnChangeGraphicButtonClicked -= HandleChangeGraphicButtonClicked;
        _transmissionCanvas.OnDialogueCloudClicked -= HandleDialogueCloudClicked;

        SaveData.ContentStateController.OnContentStateChanged -= CheckIsTransmissionUnlocked;

        if (_map != null)
        {
            _map.OnGenerated -= OnMapGenerated;
        }

        if (_customize != null)
        {
            _customize.OnZoneNameChanged -= OnZoneNameChanged;
        }
    }

    /// <summary>
    /// Looks only at waiting entries, not at the active dialogue.
    /// </summary>
    private bool ContainsInTransmissionQueue(string id)
    {
        foreach (var transmissionInfo in _transmissionQueue)
        {
            if (transmissionInfo.Id != id)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true even when the file is missing or the request only gets queued.
    /// </summary>
    [UsedImplicitly]
    public bool StartTransmission(string id)
    {
        StartTransmissionCoroutine(id);
        return true;
    }

    /// <summary>
    /// Order matters: existence and queue checks first, then UI layer and speed locks, then
    /// ActiveDialogueId is set before the coroutine starts, so any request arriving meanwhile is
    /// queued. The coroutine handle is kept for the click handlers that skip its wait.
    /// </summary>
    public void StartTransmissionCoroutine(string id, Transform speakerTransform = null)
    {
        if (IsTransmissionFileNotExists(id) || BlockStartingTransmission(id, speakerTransform))
        {
            return;
        }

        _viewLayersController.SetGroupLayerStatus(ScriptableObjectScripts.UI.ViewLayerGroupId.UIGroup, true);
        _viewLayersController.BlockPlayerChanging();
        _dialogueManager.UnblockSpeedChanging();

        SetActiveDialogueId(id);
        _transmissionCoroutine = StartCoroutine(StartTransmissionAsync(id, speakerTransform));
        LogPrinter.PrintLog("Starting transmission - " + TimeController.GetTimeSpanAsText() + " - id: " +
                            id);
    }

    /// <summary>
    /// Returns true, and logs an error, when Transmissions/&lt;id&gt;.xml is absent.
    /// </summary>
    private static bool IsTransmissionFileNotExists(string id)
    {
        var path = Path.Combine(TransmissionsFolder, id + ".xml");

        var isFileNotExists = !File.Exists(path);

        if (isFileNotExists)
        {
            Debug.LogError("Transmission: " + id + " at path: " + path + " do not exists!");
        }

        return isFileNotExists;
    }

    /// <summary>
    /// Centers the camera; with shouldSelect it also closes the panel and selects the selectable
    /// found at that position, if there is one.
    /// </summary>
    private void HandleShowPositionButtonClicked(Vector3 positionToShow, bool shouldSelect)
    {
        GameCamera.Active.CenterOnObjectWithCamZoom(positionToShow);

        if (shouldSelect)
        {
            _transmissionCanvas.HideTransmissionPanel();

            GameCamera.Active.CenterOnObjectWithCamZoom(positionToShow);
            var selectable = _selectableSeeker.TryFindSelectableAt(positionToShow);
            if (selectable != null)
            {
                selectable.SelectAfterCentering();
            }
        }
    }

    private void HandleChangeGraphicButtonClicked(string graphicId)
    {
        _transmissionCanvas.SetArt(graphicId);
    }

    /// <summary>
    /// Returns false when nothing is active, so the caller starts at once; otherwise it queues the
    /// request, dropping it if the same id is already waiting, and returns true so the caller
    /// stops. Example: while "call_a" plays, starting "call_b" twice leaves one "call_b" in the
    /// queue.
    /// </summary>
    private bool BlockStartingTransmission(string id, Transform speakerTransform)
    {
        if (ActiveDialogueId == null)
        {
            return false;
        }

        if (ContainsInTransmissionQueue(id))
        {
            return true;
        }

        _transmissionQueue.Enqueue(new TransmissionInfo(id, speakerTransform));

        return true;
    }

    /// <summary>
    /// Ambient and effect sounds are silenced here; ResetActiveTransmission turns them back on.
    /// </summary>
    private IEnumerator StartTransmissionAsync(string id, Transform speakerTransform = null)
    {
        HideAnswersButtons();

        _ambientHandler.Disable();
        _soundEffectsHandler.Disable();

        _transmissionCanvasAnimator.ShowPulsation();

        // Unity runs the loader's enumerator as a nested coroutine, so result is filled before the
        // next line runs.
        yield return LoadTransmission(id, out var result);

        // A failed load resets the active transmission, so this one must not go on.
        if (ActiveDialogueId != id)
        {
            // Null means the failed load cleared the id, so the layer and speed locks taken in
            // StartTransmissionCoroutine are released; a different non-null id means another
            // dialogue now holds them, so they stay.
            if (ActiveDialogueId == null)
            {
                _viewLayersController.UnblockPlayerChanging();
                _dialogueManager.BlockSpeedChanging();
            }

            yield break;
        }

        var interference = _interferences.GetRandomInterferences();

        // Waits out a pause before the length is chosen and time speed is touched.
        while (_isPaused)
        {
            yield return null;
        }

        // Under FMOD the fixed 3.182 s is used; otherwise the picked clip's own length, so the
        // cloud lasts as long as the sound.
        var callInterferenceLength =
            FmodHelper.UnityAudioDisabled ? CallInterferenceLength : interference.Clip.length;

        // Reset on each start and set below only when time was running, so OnTransmissionClosed
        // won't unpause a game the player had paused.
        _shouldChangeTimeSpeedBack = false;
        // we block time speed increasing to avoid some bugs
        if (!_pauseController.IsGameplayPaused)
        {
            _timeChangerController.CacheLastTimeSpeed();
            _timeChangerController.SetSpeedMultiplier(TimeSpeedType.Normal);
            _shouldChangeTimeSpeedBack = true;
        }

        // Also blocks switching to the fast game speed until OnTransmissionClosed lifts it.
        _timeSpeedSetter.BlockChangingToSpeedGame();

        _speakerTransform = speakerTransform;
        _result = result;

        // The cloud shows the incoming-call label for the sound's length; the flag set next lets
        // clicks skip ahead from here on.
        _transmissionCanvas.RunDialogueShowCloudSequence(_incomingCallLabel, callInterferenceLength, null, null);
        _canInterruptCloudStartingTransmission = true;

        if (FmodHelper.UnityAudioDisabled)
        {
            // FMOD path: a one-shot call sound, then the fixed cached wait.
            FmodHelper.PlayOneShot("event:/UI/UI_IncomingCall", Vector3.zero);

            yield return _waitForCallInterference;
        }
        else
        {
            // Unity path: plays the clip, then yields the interference's own wait object.
            _audioManager.PlayTransmissionVoiceForced(interference.Clip);

            yield return interference.WaitForSeconds;
        }

        // Waits again so the panel doesn't open during a pause; a skip by click stops the
        // coroutine and bypasses this wait.
        while (_isPaused)
        {
            yield return null;
        }

        ShowPanelAfterDelay();
    }

    /// <summary>
    /// Reached at the end of the coroutine or from a click that stopped it; the flag is cleared
    /// before the panel is shown, so a later click can't stop the coroutine again and show the
    /// panel twice.
    /// </summary>
    private void ShowPanelAfterDelay()
    {
        PrepareToShowTransmissionPanel();

        _canInterruptCloudStartingTransmission = false;
        ShowTransmissionPanel(_result, _speakerTransform);
        // Listeners get the id of the transmission whose panel just opened.
        TransmissionStarted?.Invoke(ActiveDialogueId);
    }

    private void HideAnswersButtons()
    {
        _dialogueManager.DialoguePanel.HideAnswersButtons();
    }

    /// <summary>
    /// The log view passes false so gameplay UI stays usable; in both cases info, research and
    /// weather panels and tooltips are closed, and info panels stay blocked until
    /// OnTransmissionClosed.
    /// </summary>
    private void PrepareToShowTransmissionPanel(bool blockGameplayInteraction = true)
    {
        if (blockGameplayInteraction)
        {
            _gameplayUiManager.BlockInteractionBeforeTransmissionShow();
        }

        _transmissionCanvas.UnblockInteraction();
        _infoPanelController.BlockInfoPanels();
        _infoPanelController.HideAllPanels();
        _researchCanvas.CloseCurrentPanel();
        _weatherCanvas.ClosePanel();
        TooltipManager.Instance.HideAll();
    }

    /// <summary>
    /// Undoes the start locks: unpauses gameplay only if the coroutine forced normal speed, then
    /// releases the time-speed blocks, gameplay UI and info panels.
    /// </summary>
    private void OnTransmissionClosed()
    {
        if (_shouldChangeTimeSpeedBack)
        {
            _pauseController.UnpauseGameplay();
        }

        _timeSpeedSetter.UnblockTimeChanging();
        _timeSpeedSetter.UnblockChangingToSpeedGame();

        _gameplayUiManager.UnblockElements();
        _infoPanelController.BlockInfoPanels(false);
    }

    /// <summary>
    /// Resets the cursor unless a squad cursor is active. With a dialogue active, a click only
    /// skips the incoming-call wait, and only while that window is open; otherwise it opens or
    /// closes the log.
    /// </summary>
    private void OnPushToTalkClicked(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (CursorsManager.CurrentCursor is not SquadCursor)
        {
            CursorsManager.SelectDefaultCursor();
        }

        if (ActiveDialogueId != null)
        {
            if (_canInterruptCloudStartingTransmission)
            {
                StopCoroutine(_transmissionCoroutine);
                _transmissionCanvas.InterruptDialogueShowCloudSequence();
                ShowPanelAfterDelay();
            }

            return;
        }

        ShowLog();
    }

    private void HandleDialogueCloudClicked()
    {
        if (ActiveDialogueId is not null && _canInterruptCloudStartingTransmission)
        {
            StopCoroutine(_transmissionCoroutine);
            _transmissionCanvas.InterruptDialogueShowCloudSequence();
            ShowPanelAfterDelay();
        }
    }

    /// <summary>
    /// Live-transmission setup: log and close button hidden, content filled, old options cleared,
    /// reminder limit taken from config, then the dialogue plays.
    /// </summary>
    private void ShowTransmissionPanel(Dialogue.Loader.Result result, Transform speakerTransform)
    {
        _transmissionCanvas.TransmissionLogShower.HideTransmissionLog();
        _transmissionCanvas.HideCloseBtn();
        _transmissionCanvas.FillTransmissionPanel(result, speakerTransform);
        _dialogueManager.DialoguePanel.Clear();

        _dialogueManager.SetAutoCompleteMaxReminders(_transmissionsSystemConfig.AutoCompleteMaxReminderCount);
        var dialogue = result.Dialogue;
        _dialogueManager.Play(dialogue);
        _transmissionCanvas.HandleCenterPin(dialogue);
    }

    /// <summary>
    /// Creates a fresh Result for the loader to fill; the caller must run the returned enumerator
    /// to the end before reading it. ResetActiveTransmission is passed in as the loader's callback.
    /// </summary>
    private IEnumerator LoadTransmission(string id, out Dialogue.Loader.Result result)
    {
        result = new Dialogue.Loader.Result();
        return _loader.Load<Transmission>(TransmissionsFolder, id, result, ResetActiveTransmission);
    }

    /// <summary>
    /// Reads the folder on each call, e.g. outtrans_01.xml, outtrans_02.xml and call_07.xml give
    /// ["outtrans_01", "outtrans_02"].
    /// </summary>
    public static List<string> GetBroadcastIds()
    {
        return Directory.GetFiles(TransmissionsFolder, "*.xml")
            .Where(x => Path.GetFileName(x).StartsWith(BroadcastsPrefix))
            .Select(Path.GetFileNameWithoutExtension).ToList();
    }

    /// <summary>
    /// Toggle: if the panel is already open it is hidden and nothing else happens; otherwise it
    /// opens with no portrait, pin or speaker, shows the saved log and lists broadcast options.
    /// </summary>
    private void ShowLog()
    {
        if (_transmissionCanvas.HidePanelIfActive())
        {
            return;
        }

        _transmissionCanvas.FillTransmissionPanel(null, null);
        _transmissionCanvas.HidePortrait();
        _transmissionCanvas.ResetPin();
        _transmissionCanvas.ShowCloseBtn();
        _dialogueManager.DialoguePanel.Clear();

        PrepareToShowTransmissionPanel(false);

        _transmissionCanvas.TransmissionLogShower.ShowTransmissionLog(SaveData.TransmissionLog);
        _transmissionCanvas.ShowDefaultSprite();

        var broadcastIds = GetBroadcastIds();
        // Broadcasts load only when the cached count differs from the file count, e.g. on the
        // first open; later opens reuse the cache.
        if (_broadcastTransmissions.Count != broadcastIds.Count)
        {
            StartCoroutine(LoadBroadcasts(SpawnBroadcastButtons, broadcastIds));
        }
        else
        {
            SpawnBroadcastButtons();
        }
    }

    /// <summary>
    /// Loads the ids one after another; a result whose Dialogue.ID is already cached is skipped, so
    /// a reload adds no duplicates, and onEndLoad runs after the last one.
    /// </summary>
    private IEnumerator LoadBroadcasts(Action onEndLoad, List<string> broadcastIds)
    {
        foreach (var id in broadcastIds)
        {
            yield return LoadTransmission(id, out var result);

            if (!HasBroadcastWithSameId(result.Dialogue.ID))
            {
                _broadcastTransmissions.Add(result);
            }

            result = null;
        }

        onEndLoad?.Invoke();
    }

    private bool HasBroadcastWithSameId(string id)
    {
        foreach (var broadcast in _broadcastTransmissions)
        {
            if (broadcast.Dialogue.ID == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// One option per unlocked broadcast, in cache order, each playing its broadcast when clicked.
    /// Example: three cached with one unlocked gives one button and the answer buttons are shown;
    /// with none unlocked they stay hidden.
    /// </summary>
    private void SpawnBroadcastButtons()
    {
        var countBroadcastsUnlocked = 0;
        foreach (var broadcast in _broadcastTransmissions)
        {
            if (!SaveData.ContentStateController.IsContentUnlocked(broadcast.Dialogue.ID))
            {
                continue;
            }

            _dialogueManager.DialoguePanel.CreateDialogueOptionObject(broadcast.Dialogue.FirstLine)
                .AssignActionToBtn(() => { SetBroadcastDialogue(broadcast); });
            countBroadcastsUnlocked++;
        }

        if (countBroadcastsUnlocked > 0)
        {
            _dialogueManager.ShowAnswersButtons();
        }
    }

    /// <summary>
    /// Setting the id makes new requests queue until ResetActiveTransmission; playback starts at
    /// the first line, the same line shown on the option.
    /// </summary>
    private void SetBroadcastDialogue(Dialogue.Loader.Result result)
    {
        SetActiveDialogueId(result.Dialogue.ID);
        _dialogueManager.SetDialogue(result.Dialogue);
        _dialogueManager.PlayLine(result.Dialogue.FirstLine);
        OnMakeBroadcast?.Invoke();
    }

    private void SetActiveDialogueId(string dialogueID)
    {
        ActiveDialogueId = dialogueID;
    }

    /// <summary>
    /// Clearing the id lets Update start the next queued request; ambient and effect sounds
    /// disabled at start come back on.
    /// </summary>
    public void ResetActiveTransmission()
    {
        SetActiveDialogueId(null);
        _dialogueManager.StopTransmissionBackground();
        _ambientHandler.Enable();
        _soundEffectsHandler.Enable();
    }

    /// <summary>
    /// Reached through the function library; returns true in every case.
    /// </summary>
    [UsedImplicitly]
    public bool SetGraphic(string id)
    {
        _transmissionCanvas.SetArt(id);
        return true;
    }

    [UsedImplicitly]
    public bool SetActionIdOnClickPin(string id)
    {
        _transmissionCanvas.SetActionIdOnClickPin(id);
        return true;
    }

    /// <summary>
    /// Rebuilds the broadcast options when a content id with the broadcast prefix changes state,
    /// but only after game start and while nothing plays, since the same dialogue panel holds live
    /// dialogue options.
    /// </summary>
    private void CheckIsTransmissionUnlocked(ContentState changeContent)
    {
        if (!GameInitializer.IsGameStarted || ActiveDialogueId is not null)
        {
            return;
        }

        if (!changeContent.Id.StartsWith(BroadcastsPrefix))
        {
            return;
        }

        _dialogueManager.DialoguePanel.ClearDialogOptions();
        SpawnBroadcastButtons();
    }
}
}
