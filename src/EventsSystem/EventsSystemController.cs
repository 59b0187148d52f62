/*
 * Runs the game's scripted event layer. Event drafts for the current day or for game start go into
 * a candidate pool, and Update starts them when their conditions and the EventsLimiter allow; each
 * started event runs its start actions through RunAction. RunAction dispatches every ActionType,
 * and events, missions, research completion, timers and StartActionSignal all send their actions
 * through it. Missions are tracked in activeMissions and checked every frame for timeouts, fail
 * conditions and condition objectives. When a mission ends it runs its success or fail actions and
 * ends the events that started it. Day and game-start events reach the pool only after Init has
 * run once, from GameInitializer.OnGameStart or SetActive(true), and while Disabled is set Update
 * and ConditionMet do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Cameras;
using Controllers;
using Controllers.Pausing;
using Controllers.Time;
using Data.Building;
using Data.Resorces;
using DialogueSystem.Runtime.Core;
using EventsSystem.Actions;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using EventsSystem.Signals;
using EventsSystem.Triggers;
using GameCustomization;
using Gameplay.Buildings;
using Gameplay.MapLayers;
using Gameplay.GameResources;
using Gameplay.Immigrants;
using Gameplay.ObjectsSearching;
using Gameplay.Research;
using Gameplay.Scavenge;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Enemy.TargetAppetite;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Orders;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.States;
using Gameplay.Units.Virtual;
using MapOperator.Runtime.Utils.Extensions;
using SpawnSystem;
using TileMapSystemCamera.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using TransmissionSystem;
using TransmissionSystem.Patterns;
using ZenjectExtensions.Installers;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Gameplay.Mood;
using static Gameplay.Units.Group;

namespace EventsSystem
{
    /// <summary>
    /// A MonoBehaviour, so it can run Update, own the horde-spawning coroutines and register itself
    /// with the dialogue manager as a function library. Most collaborators come through Zenject
    /// field injection and the rest through the Inject method below.
    /// </summary>
    public class EventsSystemController : MonoBehaviour
    {
        /// <summary>
        /// Holds group snapshots saved by the SaveGroupData action under a groupInfoId.
        /// SpawnGroupFromAction reads them back when a horde action names the same id.
        /// </summary>
        [Inject] private EventsGroupsInfoContainer _eventsGroupsInfoContainer;
        [Inject] private ObjectiveCanvas _objectiveCanvas;
        [Inject] private TransmissionManager _transmissionManager;
        [Inject] private GroupsController _groupsController;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private WorkersController _workersController;
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private TimeController _timeController;
        [Inject] private SignalBus _signalBus;
        [Inject] private SquadsController _squadsController;
        [Inject] private Audio.SoundEffectsHandler _soundEffectsHandler;
        [Inject] private TimeChangerController _timeChangerController;
        [Inject] private GroupsConfig _groupsConfig;
        [Inject] private FractionAssigner _fractionAssigner;
        [Inject] private OrderDraftResolver _orderDraftResolver;
        [Inject] private ImmigrantsController _immigrantsController;
        [Inject] private GroupBuilder _groupBuilder;
        [Inject] private VirtualGroupsController _virtualGroupsController;
        /// <summary>
        /// Public so other code can reach the trigger manager and the limiter. The limiter decides
        /// slot availability and timing for limited events, and ForceEventRun reports every started
        /// event to it.
        /// </summary>
        [Inject] public EventTriggerManager EventTriggerManager;
        [Inject] public EventsLimiter EventsLimiter;
        [Inject] private GameCustomize _gameCustomize;
        [Inject] private EventSystemConfig _eventSystemConfig;
        [Inject] private MoodController _moodController;
        
        /// <summary>
        /// Candidate events that may start later. CanAddEvent-guarded paths add an id only once,
        /// and ForceEventRun removes an event's entry after it starts.
        /// </summary>
        public readonly List<EventDraft> EventsPool = new List<EventDraft>();
        /// <summary>
        /// Scratch list reused by Update for limited candidates and by StartEventByInvite. Each use
        /// clears it first, so it holds nothing meaningful between calls.
        /// </summary>
        private readonly  List<EventDraft> _eventsBuffer = new List<EventDraft>();
        /// <summary>
        /// Events that have started and not yet ended. IsEventLaunched reads it so an event is not
        /// started twice, and EndEventByMissionId or RemoveActiveEvent remove entries.
        /// </summary>
        public readonly List<EventDraft> ActiveEvents = new List<EventDraft>();

        /// <summary>
        /// Serialized so running missions show in the inspector; InitMission adds entries and
        /// RemoveActiveMission removes them.
        /// </summary>
        [SerializeField] private List<Missions.Mission> activeMissions = new List<Missions.Mission>();
        /// <summary>
        /// Pending delayed actions created by StartNewTimer. Update checks them every frame, and
        /// RemoveTimer can cancel one by id.
        /// </summary>
        [SerializeField] public List<ActionTimer> activeTimers = new List<ActionTimer>();

        private readonly EventsLoader _eventsLoader = new EventsLoader();

        /// <summary>
        /// Hordes waiting for the shared draining coroutine, processed first in, first out, so
        /// queued spawns happen one after another.
        /// </summary>
        private readonly Queue<HordeSpawnSettings> _hordesToSpawnSettings = new Queue<HordeSpawnSettings>();
        /// <summary>
        /// A cached one-second wait, reused between the groups of a horde instead of allocating a
        /// new WaitForSeconds each time.
        /// </summary>
        private readonly WaitForSeconds _waitForSpawnHorde = new WaitForSeconds(1f);

        /// <summary>
        /// PlayerPrefs keys. The first persists Disabled across sessions; the second makes Init
        /// skip game-start and day events.
        /// </summary>
        public const string EventSystemDisabledKey = "EventsSystemDisabled";
        public const string IgnoreDayChangedAndGameStartedEvents = "IgnoreDayChangedAndGameStartedEvents";
        private ResearchController _researchController;
        private EventSpeakerTransformGetter _eventSpeakerTransformGetter;
        private DialogueManager _dialogueManager;
        private bool _ignoreDayChangedAndGameStartedEvents;
        private List<EventDraft> _eventsOnGameRun;
        private SpawnSystemController _spawnSystemController;
        
        private PauseController _pauseController;
        private ViewLayersController _viewLayersController;
        
        private EventsSystem.EventMethods.EventMethodInvoker _eventMethodInvoker;
        /// <summary>
        /// Evaluated on each access, so every log line carries the game time at the moment it is
        /// printed.
        /// </summary>
        private static string EventSystemPrefix => "EVENT SYSTEM - " + TimeController.GetTimeSpanAsText() + " - ";

        /// <summary>
        /// Guards Init, so repeated game-start notifications or SetActive(true) calls do not
        /// subscribe to day changes twice or rerun game-start events.
        /// </summary>
        private bool _initialized;
        private ObjectsFinder _objectsFinder;
        /// <summary>
        /// Handle of the queued-horde coroutine. It is non-null while one is draining
        /// _hordesToSpawnSettings, so SpawnHorde keeps at most one drain running.
        /// </summary>
        private Coroutine _hordesSpawningCoroutine;
        public MarkersController MarkersController { get; private set; }
        public bool  Disabled { get; private set; }

        /// <summary>
        /// Method injection for collaborators that need wiring. The controller registers itself as
        /// a dialogue function library, adds its two text patterns to the dialogue replacer, and
        /// subscribes to research completion and StartActionSignal. These subscriptions do not
        /// depend on Init or Disabled.
        /// </summary>
        [Inject]
        public void Inject(DialogueManager dialogueManager,
            EventSpeakerTransformGetter eventSpeakerTransformGetter,
            SpawnSystemController spawnSystemController,
            PauseController pauseController,
            ViewLayersController viewLayersController,
            ResearchController researchController,
            MarkersController markersController,
            ObjectsFinder objectsFinder, 
            AddressPattern addressPattern, 
            ImmigrantsToSpawnPattern immigrantsToSpawnPattern)
        {
            MarkersController = markersController;
            _dialogueManager = dialogueManager;
            _dialogueManager.AddFunctionLibrary<EventsSystemController>(this);
            _dialogueManager.PatternsReplacer.Add(addressPattern);
            _dialogueManager.PatternsReplacer.Add(immigrantsToSpawnPattern);
            _eventSpeakerTransformGetter = eventSpeakerTransformGetter;
            _spawnSystemController = spawnSystemController;
            _pauseController = pauseController;
            _viewLayersController = viewLayersController;
            _researchController = researchController;
            _objectsFinder = objectsFinder;
            // The invoker shares the same ObjectsFinder and handles ConsoleCommand actions in
            // RunAction.
            _eventMethodInvoker = new EventMethods.EventMethodInvoker(objectsFinder);
            researchController.OnResearchCompleted += OnResearchCompleted;
            _signalBus.Subscribe<StartActionSignal>(StartAction);

        }

        /// <summary>
        /// Reads the persisted flags and loads the event name list. It runs even when the system is
        /// disabled, so the names are loaded either way.
        /// </summary>
        private void Awake()
        {
            // A missing key yields false, so the system stays enabled unless a disabled state was
            // saved earlier.
            Disabled = PlayerPrefsExtension.GetBoolAndCheckIfExists(EventSystemDisabledKey, false);
            
            _ignoreDayChangedAndGameStartedEvents = PlayerPrefsExtension.GetBoolAndCheckIfExists(IgnoreDayChangedAndGameStartedEvents, false);
            PrintLog($"system disabled: {Disabled}");
            PrintLog($"ignoreDayChangedAndGameStartedEvents: {_ignoreDayChangedAndGameStartedEvents}");
            _eventsLoader.LoadEventNames();
        }

        //Start to wait for OnGameStart
        private void Start()
        {
            if (Disabled)
            {
                return;
            }

            // Event files are preloaded only while enabled, and Init is deferred until the game
            // reports that it has started.
            _eventsLoader.PreLoadEventFiles();
            GameInitializer.OnGameStart += Init;
        }
        
        private void Init()
        {
            // Init can be reached from both OnGameStart and SetActive(true); this guard makes
            // every call after the first a no-op.
            if (_initialized)
            {
                return;
            }

            // The trigger manager is assigned even when day and game-start events are ignored, so
            // triggered events still work in that mode.
            EventTriggerManager.Assign();
            _eventsOnGameRun = new List<EventDraft>();

            if (!_ignoreDayChangedAndGameStartedEvents)
            {
                _eventsOnGameRun.AddRange(_eventsLoader.GetEventsByGameStarted());
                _timeController.OnDayChanged += AddNewDayEventsAndRelated;
                // Called once for the current day, in addition to the handler that is subscribed
                // for later day changes.
                AddNewDayEventsAndRelated(TimeController.Day);
                GameRunEvent();
            }
            
            _initialized = true;
        }

        /// <summary>
        /// Undoes what Start and Init subscribed. The static events are nulled because they outlive
        /// this instance and would otherwise keep references to subscribers of a destroyed scene.
        /// </summary>
        protected void OnDestroy()
        {
            if (!Disabled)
            {
                // Start subscribes Init only when the system is not disabled, so this unsubscribe
                // checks the same condition.
                GameInitializer.OnGameStart -= Init;
            }

            if (_initialized)
            {
                EventTriggerManager.Unassign();

                _researchController.OnResearchCompleted -= OnResearchCompleted;

                if (!_ignoreDayChangedAndGameStartedEvents)
                {
                    _timeController.OnDayChanged -= AddNewDayEventsAndRelated;
                }

                // TryUnsubscribe tolerates the subscription already being absent.
                _signalBus.TryUnsubscribe<StartActionSignal>(StartAction);
            }

            OnEventAppeared = null;
            OnEventEnded = null;
            OnMissionComplete = null;
        }

        /// <summary>
        /// Each frame: update missions, tick the limiter, then scan the pool. Unlimited
        /// trigger-less events start at once through TryRunEvent, and the first one that starts
        /// ends this frame's work. That leaves the buffered limited events, the limiter reset and
        /// the timers for a later frame. Limited events are collected only when the limiter's time
        /// has passed.
        /// </summary>
        private void Update()
        {
            if (Disabled)
            {
                return;
            }

            UpdateMissions();

            EventsLimiter.CustomUpdate();
            _eventsBuffer.Clear();
            bool limitTimeHasPassed = EventsLimiter.TimeToStartEvent();

            // Iterates backwards because StartEventDraft can remove entries from EventsPool, which
            // would shift later indices in a forward loop.
            for (int i = EventsPool.Count - 1; i > -1; i--)
            {
                EventDraft eventDraft = EventsPool[i];

                // Events already in ActiveEvents are skipped, so a running event is not started a
                // second time.
                if (IsEventLaunched(eventDraft.Id))
                {
                    continue;
                }

                if (eventDraft.Limited)
                {
                    // A limited event qualifies only when the limiter's interval has passed, it
                    // has no triggers and ConditionMet holds; limited events with triggers are not
                    // started here.
                    if (limitTimeHasPassed && eventDraft.EventWithoutTriggers && ConditionMet(eventDraft))
                    {
                        _eventsBuffer.Add(eventDraft);
                    }
                }
                else
                {
                    // Unlimited events bypass the limiter's interval, though ConditionMet still
                    // requires a free slot.
                    if (TryRunEvent(eventDraft))
                    {
                        return;
                    }
                }
            }

            if (_eventsBuffer.Count > 0)
            {
                // Only one limited event starts per frame, picked by GetRandom from the buffered
                // candidates.
                EventDraft eventDraft = _eventsBuffer.GetRandom();
                StartEventDraft(eventDraft);
            }

            // The limiter's time is reset whenever it had passed, whether or not a limited event
            // was started.
            if (limitTimeHasPassed)
            {
                EventsLimiter.ResetTime();
            }

            // A timer fires when the game day equals its end day and the hour has reached its end
            // hour; for example, EndDay 5 with EndHour 6 fires on day 5 from hour 6 on. The
            // returns below let at most one timer fire per frame.
            for (int i = activeTimers.Count - 1; i > -1; i--)
            {
                ActionTimer actionTimer = activeTimers[i];

                if (actionTimer.EndDay == TimeController.Day && TimeController.Hour >= actionTimer.EndHour)
                {
                    StartAction(actionTimer.ActionToRunId);

                    // The started action may remove timers, including this one through
                    // RemoveTimer. If this timer is no longer in the list, it is already gone
                    // and must not be removed again.
                    if (!activeTimers.Contains(actionTimer))
                    {
                        return;
                    }

                    // The timer is removed only after its action has run, so while that action
                    // runs the timer is still in activeTimers and can be found or cancelled by id.
                    activeTimers.Remove(actionTimer);
                    return;
                }
            }
        }

        /// <summary>
        /// Iterates backwards because EndMission removes missions from activeMissions during the
        /// loop. A mission that just timed out is skipped. Otherwise a met fail condition fails the
        /// mission; if not, each incomplete condition-type objective whose success condition holds
        /// is completed.
        /// </summary>
        private void UpdateMissions()
        {
            for (int i = activeMissions.Count - 1; i >= 0; i--)
            {
                Missions.Mission mission = activeMissions[i];

                if (UpdateMissionTimeToResolve(mission))
                {
                    continue;
                }

                // A mission without a fail condition can only fail through its timeout or an
                // explicit EndMission call.
                if (mission.FailCondition != null && EventDraft.CheckCondition(mission.FailCondition, this))
                {
                    EndMission(mission, MissionResult.Fail);
                }
                else if (mission.ObjectiveExpressions.Count > 0)
                {
                    foreach (var objective in mission.ObjectiveExpressions)
                    {
                        if (objective.objective.Completed)
                        {
                            continue;
                        }

                        // Objectives of other types are not checked in this loop.
                        if (objective.objective.ObjectiveType != ObjectiveType.Condition)
                        {
                            continue;
                        }

                        if (!EventDraft.CheckCondition(objective.objective.SuccessCondition, this))
                        {
                            continue;
                        }

                        objective.objective.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Counts TimeToResolve down by this frame's gameplay time, converted with ConvertGtsToGth,
        /// and fails the mission once the value reaches zero. It returns true only in that case, so
        /// UpdateMissions skips the mission it has just removed. A mission whose TimeToResolve is
        /// zero or negative never times out here.
        /// </summary>
        private bool UpdateMissionTimeToResolve(Missions.Mission mission)
        {
            if (mission.TimeToResolve > 0)
            {
                mission.TimeToResolve -= TimeController.ConvertGtsToGth(TimeController.GameplayDeltaTime);

                if (mission.TimeToResolve <= 0)
                {
                    EndMission(mission, MissionResult.Fail);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the day's events to the pool, plus every event they start through a StartEvent
        /// action, so those nested events are candidates too. Each addition passes CanAddEvent
        /// first, so ids that already appeared or are already pooled are skipped.
        /// </summary>
        private void AddNewDayEventsAndRelated(int day)
        {
            List<EventDraft> eventDrafts = _eventsLoader.GetEventsByDay(day);

            foreach (EventDraft draft in eventDrafts)
            {
                string draftId = draft.Id;

                if (!CanAddEvent(draftId))
                {
                    continue;
                }

                AddEventToPool(draft);

                foreach (ActionDraft actionDraft in draft.actionsOnStart)
                {
                    if (actionDraft.actionType != ActionType.StartEvent)
                    {
                        continue;
                    }

                    // StartEvent actions with no linked draft are ignored.
                    if (actionDraft.eventDraft == null)
                    {
                        continue;
                    }

                    if (!CanAddEvent(actionDraft.eventDraft.Id))
                    {
                        continue;
                    }

                    AddEventToPool(actionDraft.eventDraft);
                }
            }
        }

        /// <summary>
        /// An event can be added only if the save data does not record it as appeared and no pooled
        /// draft has the same id. This keeps duplicates out of the pool on these paths.
        /// </summary>
        private bool CanAddEvent(string eventId)
        {
            return !IsEventAppeared(eventId) &&
                   !EventsPool.Exists(x => x.Id == eventId);
        }

        private bool IsEventAppeared(string eventId)
        {
            // Appearance is read from save data, so events recorded as appeared in a loaded save
            // are treated the same as ones that appeared this session.
            return SaveHandler.SaveData.EventsSystemSerializedData.IsEventAppeared(eventId);
        }

        public bool IsMissionComplete(string missionId)
        {
            return SaveHandler.SaveData.EventsSystemSerializedData.IsMissionCompleted(missionId);
        }

        /// <summary>
        /// Tutorial or story events are dropped when GameCustomize has that kind of event switched
        /// off.
        /// </summary>
        private void AddEventToPool(EventDraft eventDraft)
        {
            if (IsNoTutorialOrNoStoryEvent(eventDraft, nameof(AddEventToPool)))
            {
                return;
            }

            EventsPool.Add(eventDraft);
        }

        /// <summary>
        /// When tutorial or story events are switched off, the configured noTutorialInitEvent or
        /// noStoryInitEvent is started. After the trigger log, every game-start event whose
        /// conditions hold is run.
        /// </summary>
        private void GameRunEvent()
        {
            if (!_gameCustomize.TutorialEvents)
            {
                StartEvent(_eventSystemConfig.noTutorialInitEvent);
            }
            if (!_gameCustomize.StoryEvents)
            {
                StartEvent(_eventSystemConfig.noStoryInitEvent);
            }

            EventTriggerManager.PrintTriggerLog($"trigger {TriggerType.GameStarted} has occured", TriggerType.GameStarted);

            foreach (var eventDraft in _eventsOnGameRun)
            {
                RunEventIfConditionsMet(eventDraft);
            }
        }
        
        /// <summary>
        /// Only trigger-less events can start through this path; an event with triggers returns
        /// false without its conditions being checked.
        /// </summary>
        private bool TryRunEvent(EventDraft eventDraft)
        {
            if (!eventDraft.EventWithoutTriggers)
            {
                return false;
            }

            return RunEventIfConditionsMet(eventDraft);
        }
        
        /// <summary>
        /// Returns true once the conditions hold and StartEventDraft has been called, including
        /// when StartEventDraft then filters the event out.
        /// </summary>
        public bool RunEventIfConditionsMet(EventDraft eventDraft)
        {
            if (!ConditionMet(eventDraft))
            {
                return false;
            }

            StartEventDraft(eventDraft);
            return true;
        }

        /// <summary>
        /// Always false while disabled. Otherwise the event needs both a free limiter slot and its
        /// own conditions; the slot check runs first.
        /// </summary>
        public bool ConditionMet(EventDraft eventDraft)
        {
            if (Disabled)
            {
                return false;
            }

            bool slotAvailable = EventsLimiter.AreSlotAvailable(eventDraft);
            return slotAvailable && eventDraft.CheckConditions(this);
        }

        public EventDraft GetEventDraftByID(string eventID)
        {
            return _eventsLoader.GetEventById(eventID);
        }
        
        [UsedImplicitly]
        public bool StartEvent(string id)
        {
            EventDraft eventDraft = _eventsLoader.GetEventById(id);

            StartEventDraft(eventDraft);

            return true;
        }

        /// <summary>
        /// Applies the tutorial and story filter, then the one-time rule: an event that already
        /// appeared and is not marked RunMultipleTimes is removed from the pool instead of running.
        /// Anything that passes both is forced to run.
        /// </summary>
        public void StartEventDraft(EventDraft eventDraft)
        {
            if (IsNoTutorialOrNoStoryEvent(eventDraft, nameof(StartEventDraft)))
            {
                return;
            }

            if (eventDraft.RunMultipleTimes == false && IsEventAppeared(eventDraft.Id))
            {
                RemoveEventFromPool(eventDraft.Id);
                PrintLog($"The event: {eventDraft.Id} has appeared before and is not marked to run multiple times - removing from the pool.");
                return;
            }

            ForceEventRun(eventDraft);
        }

        /// <summary>
        /// Returns true, and logs, when the event is a tutorial or story event and that kind is
        /// switched off in GameCustomize. The action name only labels the log line.
        /// </summary>
        private bool IsNoTutorialOrNoStoryEvent(EventDraft eventDraft, string actionName)
        {
            if (eventDraft.tutorialEvent && !_gameCustomize.TutorialEvents)
            {
                PrintLog($"The event: {eventDraft.Id} marked as tutorialEvent wants to {actionName}.");

                return true;
            }

            if (eventDraft.storyEvent && !_gameCustomize.StoryEvents)
            {
                PrintLog($"The event: {eventDraft.Id} marked as storyEvent wants to {actionName}.");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Bypasses every filter in StartEventDraft, including the tutorial, story and
        /// already-appeared checks, as well as conditions and slots.
        /// </summary>
        public void StartEventId(string id)
        {
            EventDraft eventDraft = _eventsLoader.GetEventById(id);
            ForceEventRun(eventDraft);
        }

        /// <summary>
        /// Marks the event active before raising OnEventAppeared and running its start actions, so
        /// listeners and actions already see it in ActiveEvents. The limiter is told of the run
        /// before the actions execute, and the pool entry is removed only after all actions have
        /// run.
        /// </summary>
        private void ForceEventRun(EventDraft eventDraft)
        {
            string eventId = eventDraft.Id;
            PrintLog($"event {eventId} started");
            AddActiveEventToList(eventDraft);
            OnEventAppeared?.Invoke(eventId);
            EventsLimiter.EventRun(eventDraft);

            foreach (ActionDraft actionDraft in eventDraft.actionsOnStart)
            {
                RunAction(actionDraft);
            }

            RemoveEventFromPool(eventId);
        }

        public void AddActiveEventToList(EventDraft eventDraft)
        {
            ActiveEvents.Add(eventDraft);
        }

        /// <summary>
        /// Scans from the end and removes only the last entry with the given id; an id that is not
        /// present leaves the list unchanged.
        /// </summary>
        private void RemoveEventFromList(string eventId, List<EventDraft> listWithEvents)
        {
            for (int i = listWithEvents.Count - 1; i > -1; i--)
            {
                if (listWithEvents[i].Id != eventId)
                {
                    continue;
                }

                listWithEvents.RemoveAt(i);
                return;
            }
        }

        /// <summary>
        /// Collects pooled events that react to an invite and shuffles them. A Soft event starts
        /// only if it is trigger-less and its conditions hold, and the first one that starts ends
        /// the call. A Hard event is forced regardless of conditions, slots or filters, and also
        /// ends the call. With no reacting events, nothing happens.
        /// </summary>
        public void StartEventByInvite()
        {
            _eventsBuffer.Clear();

            foreach (EventDraft eventDraft in EventsPool)
            {
                if (eventDraft.InviteReactionType == InviteReactionType.None)
                {
                    continue;
                }

                _eventsBuffer.Add(eventDraft);
            }

            _eventsBuffer.Shuffle();

            foreach (EventDraft eventDraft in _eventsBuffer)
            {
                switch (eventDraft.InviteReactionType)
                {
                    case InviteReactionType.Soft:
                        if (TryRunEvent(eventDraft))
                        {
                            return;
                        }

                        break;
                    case InviteReactionType.Hard:
                        ForceEventRun(eventDraft);
                        return;
                    default:
                        // None cannot reach this switch because those events were filtered out
                        // above; any other unrecognised value throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Dispatcher for every action kind. ActionRun listeners are notified before the action
        /// takes effect. Actions that target world objects go through ObjectsFinder with a callback
        /// per found object, and those callbacks log an error for an object of the wrong type
        /// instead of throwing. An unknown action type throws ArgumentOutOfRangeException.
        /// </summary>
        public void RunAction(ActionDraft actionDraft)
        {
            PrintLog("action " + actionDraft.Id + " started");
            ActionRun?.Invoke(actionDraft);

            switch (actionDraft.actionType)
            {
                case ActionType.UnlockBuilding:
                    UnlockContentById(actionDraft.buildingId);
                    break;
                case ActionType.UnlockMechanic:
                    UnlockContentById(actionDraft.mechanicId);
                    break;
                case ActionType.SpawnHorde:
                    SpawnHorde(actionDraft);
                    break;
                case ActionType.AddResourceToMarker:
                    AddResourceToMarker(actionDraft);
                    break;
                case ActionType.CompleteResearch:
                    CompleteResearch(actionDraft.research);
                    break;
                case ActionType.UnlockResearchType:
                    UnlockResearchType(actionDraft.researchType);
                    break;
                case ActionType.AddMarker:
                    GenerateMarker(actionDraft);
                    break;
                case ActionType.RemoveMarker:
                    RemoveMarker(actionDraft.markerId);
                    break;
                case ActionType.StartEvent:
                    // A nested event goes through TryRunEvent, so it must be trigger-less and meet
                    // its conditions and slot check to start.
                    LoadAndRunEvent(actionDraft.eventDraft.Id);
                    break;
                case ActionType.StartMission:
                    StartMission(actionDraft.mission.Id);
                    break;
                case ActionType.PauseGame:
                    _pauseController.PauseGameplay();
                    break;
                case ActionType.UnpauseAndUnlockToLastSpeed:
                    _pauseController.UnpauseGameplay();
                    break;
                case ActionType.EndEvent:
                    EndEventByMissionId(actionDraft.missionId);
                    break;
                case ActionType.StartTransmission:
                    // The speaker transform is resolved from the action's getter type and passed
                    // along with the transmission id.
                    _transmissionManager.StartTransmissionCoroutine(actionDraft.transmissionId,
                        _eventSpeakerTransformGetter.GetSpeakerTransform(actionDraft.speakerTransformGetterType));
                    break;
                case ActionType.AddCivilians:
                    AddCivilians(actionDraft.civiliansToAdd, actionDraft.markerId);
                    break;
                case ActionType.PrepareToAdapt:
                    PrepareToAdapt(actionDraft.buildingId);
                    break;
                case ActionType.UnpauseAndUnlockToNormalSpeed:
                    _pauseController.UnpauseGameplay();
                    break;
                case ActionType.StartTimerForAction:
                    StartNewTimer(actionDraft);
                    break;
                case ActionType.AddEventToPool:
                    LoadAndAddToEventPool(actionDraft.eventId);
                    break;
                case ActionType.RemoveEventFromPool:
                    RemoveEventFromPool(actionDraft.eventId);
                    break;
                case ActionType.RemoveTimer:
                    RemoveTimer(actionDraft.timerId);
                    break;
                case ActionType.UnlockContentId:
                    UnlockContentById(actionDraft.contentIdToChange);
                    break;
                case ActionType.LockContentId:
                    LockContentById(actionDraft.contentIdToChange);
                    break;
                case ActionType.PlayAudio:
                    _soundEffectsHandler.PlaySfxAudioByName(actionDraft.audioFileName);
                    break;
                case ActionType.SetTimeSpeed:
                     _timeChangerController.SetSpeedMultiplier(actionDraft.timeSpeed);
                    break;    
                case ActionType.AddSpaceLeftToScavenge:
                    AddSpaceLeftToScavenge(actionDraft);
                    break;
                case ActionType.AddSpaceToScavenge:
                    AddSpaceToScavenge(actionDraft);
                    break;
                case ActionType.SetMarkerVisibility:
                    // markerHidden is inverted for SetVisible. The null-conditional call skips a
                    // marker id that is not found.
                    MarkersController.GetMarkerById(actionDraft.markerId)?.SetVisible(!actionDraft.markerHidden);
                    break;
                case ActionType.FollowMarkerByCamera:
                    MarkersController.FollowMarkerId(actionDraft.markerId);
                    break;
                case ActionType.ChangeAffiliation:
                    // Applies each listed affiliation to every group carrying the id. An immigrant
                    // group that is still neutral toward the player afterwards is accepted when
                    // the action asks for it.
                    foreach (Group group in _groupsController.Groups)
                    {
                        if (group.HasId(actionDraft.groupId))
                        {
                            foreach (FractionAffiliation newAffliction in actionDraft.NewAffliction)
                            {
                                group.AffiliationProvider.Set(newAffliction.Fraction, newAffliction.Affiliation);
                            }

                            if (group.Fraction == Fraction.Immigrants && group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Neutral)
                            {
                                if (actionDraft.acceptImmigrantsAtStart)
                                {
                                    _immigrantsController.AcceptSpecificImmigrants(group);
                                }
                            }
                        }
                    }
                    break;
                case ActionType.ChangeFraction:
                    foreach (Group group in _groupsController.Groups)
                    {
                        if (group.HasId(actionDraft.groupId))
                        {
                            _fractionAssigner.SetFraction(group, actionDraft.NewFraction);
                            // Only the group whose fraction was changed is accepted when the flag
                            // is set.
                            if (group.Fraction == Fraction.Immigrants && actionDraft.acceptImmigrantsAtStart)
                            {
                                _immigrantsController.AcceptSpecificImmigrants(group);
                            }
                        }
                    }
                    break;
                case ActionType.SetGroupState:
                    // Finds the state class by simple name among GroupState subclasses in
                    // GroupState's own assembly, using reflection on every call. The first match
                    // is set and the loop stops; if no name matches, the group's state is
                    // unchanged.
                    _objectsFinder.Find(actionDraft.ObjectSpecification, searchableObject =>
                    {
                        if (searchableObject is Group group)
                        {
                            var baseType = typeof(GroupState);
                            var allTypes = baseType.Assembly.GetTypes();
                            foreach (var type in allTypes)
                            {
                                if (!type.IsSubclassOf(baseType))
                                {
                                    continue;
                                }

                                if (type.Name != actionDraft.GroupState)
                                {
                                    continue;
                                }
                                
                                group.StateMachine.SetState(type);
                                break;
                            }
                        }
                        else
                        {
                            Debug.LogError($"Wrong ObjectSpecification given to action type {nameof(ActionType.SetGroupState)} in actionDraft {actionDraft.Id}");
                        }
                    });
                    break;
                case ActionType.AddHelpingId:
                    _objectsFinder.Find(actionDraft.ObjectSpecification, searchableObject =>
                    {
                        if (searchableObject is Group group)
                        {
                            // Helping ids are only appended here, so the same id can be added more
                            // than once.
                            group.HelpingIds.Add(actionDraft.HelpingID);
                        }
                        else
                        {
                            Debug.LogError($"Wrong ObjectSpecification given to action type {nameof(ActionType.SetGroupState)} in actionDraft {actionDraft.Id}");
                        }
                    });
                    break;
                case ActionType.GiveOrder:
                    _objectsFinder.Find(actionDraft.ObjectSpecification, searchableObject =>
                    {
                        if (searchableObject is Group group)
                        {
                            // Resolve runs once per found group, and a null result is logged
                            // instead of given as an order.
                            Order order = _orderDraftResolver.Resolve(actionDraft.OrderDraft);
                            
                            if (order != null)
                            {
                                group.OrdersHandlers.GiveOrder(order);
                            }
                            else
                            {
                                Debug.LogError($"Couldn't resolve order from actionDraft {actionDraft.Id}");
                            }
                        }
                        else
                        {
                            Debug.LogError($"Wrong ObjectSpecification given to action type {nameof(ActionType.GiveOrder)} in actionDraft {actionDraft.Id}");
                        }
                    });
                    break;
                case ActionType.ClearOrders:
                    _objectsFinder.Find(actionDraft.ObjectSpecification, searchableObject =>
                    {
                        if (searchableObject is Group group)
                        {
                            group.OrdersHandlers.ClearOrders();
                        }
                        else
                        {
                            Debug.LogError($"Wrong ObjectSpecification given to action type {nameof(ActionType.GiveOrder)} in actionDraft {actionDraft.Id}");
                        }
                    });
                    break;
                case ActionType.CenterCameraOnObject:
                    // CenterCamera is the local function defined at the end of this method.
                    _objectsFinder.Find(actionDraft.ObjectSpecification, CenterCamera);
                    break;
                
                case ActionType.AddResources:
                    // Quantities go through Mathf.Abs, so a listed quantity of -5 still adds 5.
                    _objectsFinder.Find(actionDraft.ObjectSpecification, (obj) =>
                    {
                        if (obj is IResourcesHolder resourcesHolder)
                        {
                            foreach (var resource in actionDraft.resources)
                            {
                                resourcesHolder.ResourcesContainer.AddResource(resource.ResourceID, Mathf.Abs(resource.Quantity));
                            }
                        }
                        else Debug.LogError("Invalid object search specification int action type AddResources, object isn't implementing IResourcesHolder");
                    });
                    break;
                
                case ActionType.RemoveResources:
                    // Mathf.Abs here too, so a listed -5 removes 5.
                    _objectsFinder.Find(actionDraft.ObjectSpecification, (obj) =>
                    {
                        if (obj is IResourcesHolder resourcesHolder)
                        {
                            foreach (var resource in actionDraft.resources)
                            {
                                resourcesHolder.ResourcesContainer.RemoveResource(resource.ResourceID, Mathf.Abs(resource.Quantity));
                            }
                        }
                        else Debug.LogError("Invalid object search specification int action type RemoveResources, object isn't implementing IResourcesHolder");
                    });
                    break;
                
                case ActionType.SaveGroupData:
                    _objectsFinder.Find(actionDraft.ObjectSpecification,
                        searchableObject =>
                        {
                            if (searchableObject is Group group)
                            {
                                // The snapshot is stored under groupInfoId and later rebuilt by
                                // SpawnGroupFromAction when a horde action names the same id.
                                _eventsGroupsInfoContainer.Add(actionDraft.groupInfoId,
                                    new GroupSerializedInfo(group));
                            }
                            else
                            {
                                Debug.LogError("Invalid ISearchableObject passed to action type SaveGroupData");
                            }
                        });
                    break;
                case ActionType.DestroyGroup:
                    _objectsFinder.Find(actionDraft.ObjectSpecification, DestroyGroup);
                    break;
                case ActionType.SetEventSlots:
                    // The three slot actions set, raise or lower the limiter's available slots by
                    // value; this method applies no bound.
                    EventsLimiter.AvailableSlots = actionDraft.value;
                    break;
                case ActionType.AddEventSlots:
                    EventsLimiter.AvailableSlots += actionDraft.value;
                    break;
                case ActionType.RemoveEventSlots:
                    EventsLimiter.AvailableSlots -= actionDraft.value;
                    break;
                case ActionType.SetEventSlotsPerDay:
                    EventsLimiter.SetSlotsPerDay(actionDraft.value);
                    break;
                case ActionType.RemoveActiveEvent:
                    RemoveActiveEvent(actionDraft.eventId);
                    break;
                case ActionType.ConsoleCommand:
                    _eventMethodInvoker.RunAction(actionDraft);
                    break;
                // These types need no work in this dispatcher, so they just break.
                case ActionType.SelectBuildingType:
                case ActionType.AddObjective:
                case ActionType.PrepareToAdaptHq:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The object's Y component is replaced with the active camera's Zoom before the
            // position is passed to CenterOnObjectWithCamZoom.
            void CenterCamera(ISearchableObject searchableObject)
            {
                Vector3 objPosition = searchableObject.Position;

                objPosition = objPosition.SetY(GameCamera.Active.Zoom);
                GameCamera.Active.CenterOnObjectWithCamZoom(objPosition);
            }
            
            // Group objects are marked with MarkToDestroySilence; any other object type only logs
            // an error.
            void DestroyGroup(ISearchableObject searchableObject)
            {
                if (searchableObject is Group group)
                {
                    group.MarkToDestroySilence();
                }
                else
                {
                    Debug.LogError("Invalid ISearchableObject passed to action type DestroyGroup");
                }
            }
        }

        /// <summary>
        /// Sets the building's scavenge capacity to the action value, then adds the same value to
        /// the space left, capped at the new capacity. For example, value 50 with 10 left gives
        /// capacity 50 and 50 left, since 60 is capped.
        /// </summary>
        private void AddSpaceToScavenge(ActionDraft actionDraft)
        {
            ScavengeWork scavengeWork = GetScavengeWorkAtMarkerId(actionDraft.markerId);
            // The null-conditional call skips a marker that has no scavengeable building;
            // AddSpaceLeftToScavenge then returns early on the same check.
            scavengeWork?.SetSpaceToScavenge(actionDraft.valueToAddToScavengeWork);

            AddSpaceLeftToScavenge(actionDraft);
        }

        /// <summary>
        /// Returns null when the marker is missing (Unity's null check) or when its clickable is
        /// not a Building.
        /// </summary>
        private ScavengeWork GetScavengeWorkAtMarkerId(string markerId)
        {
            EventMarker marker = MarkersController.GetMarkerById(markerId);
            if (!marker) return null;

            var building = marker.Clickable as Building;
            return building?.ScavengeWork;
        }

        /// <summary>
        /// Adds valueToAddToScavengeWork to the space left, capped at SpaceToScavenge; for example,
        /// 40 left plus 30 with a capacity of 50 gives 50. A negative value lowers it, and no floor
        /// is applied here.
        /// </summary>
        private void AddSpaceLeftToScavenge(ActionDraft actionDraft)
        {
            ScavengeWork scavengeWork = GetScavengeWorkAtMarkerId(actionDraft.markerId);
            if (scavengeWork == null) 
                return;
            
            float newValue = scavengeWork.SpaceLeftToScavenge + actionDraft.valueToAddToScavengeWork;
            if (newValue > scavengeWork.SpaceToScavenge)
                newValue = scavengeWork.SpaceToScavenge;
                
            scavengeWork.SetLeftSpaceToScavenge(newValue);
        }

        /// <summary>
        /// Cancels the last timer in the list with the given id and returns true whether or not one
        /// was found.
        /// </summary>
        [UsedImplicitly]
        public bool RemoveTimer(string timerId)
        {
            for (int i = activeTimers.Count - 1; i >= 0; i--)
            {
                if (activeTimers[i].Id != timerId)
                {
                    continue;
                }

                activeTimers.RemoveAt(i);
                break;
            }

            return true;
        }

        /// <summary>
        /// Both log helpers prefix messages with the time-stamped event-system prefix. The second
        /// goes through LogPrinter's editor-or-dev-build variant and passes the heavy flag on.
        /// </summary>
        public static void PrintLog(string log)
        {
            LogPrinter.PrintLog(log, EventSystemPrefix, null, false);
        }
        
        public static void PrintLogInEditorOrDevBuild(string log, bool heavy)
        {
            LogPrinter.PrintLogEditorOrDevBuild(log, EventSystemPrefix, null, heavy);
        }

        [UsedImplicitly]
        public bool RemoveMarker(string markerId)
        {
            EventMarker marker = MarkersController.GetMarkerById(markerId);

            if (!marker)
            {
                return false;
            }

            marker.Hide();

            return true;
        }

        [UsedImplicitly]
        public bool LoadAndAddToEventPool(string eventId)
        {
            AddEventToPool(_eventsLoader.GetEventById(eventId));

            return true;
        }

        [UsedImplicitly]
        public bool RemoveEventFromPool(string eventId)
        {
            RemoveEventFromList(eventId, EventsPool);

            return true;
        }

        /// <summary>
        /// Builds one single-unit crate per loop step while i is below the amount, so 3 gives three
        /// crates and 2.5 also gives three. A scavenged resource goes to the building as one amount
        /// and the crates are not used. Otherwise the crates are added, and unless
        /// doNotDestroyMarkerOnComplete is set, the building's marker is hidden once it has been
        /// scavenged.
        /// </summary>
        private void AddResourceToMarker(ActionDraft actionDraft)
        {
            ResourceID resourceID = actionDraft.resourceQuantity.resourceType;
            float resourceAmount = actionDraft.resourceQuantity.value;
            string markerId = actionDraft.markerId;
            List<ResourceCrate> _resources = new List<ResourceCrate>();

            for (int i = 0; i < resourceAmount; i++)
            {
                _resources.Add(new ResourceCrate(resourceID, 1));
            }

            Building markerBuilding = MarkersController.GetMarkerById(markerId)?.Clickable as Building;

            if (markerBuilding != null)
            {
                if (actionDraft.scavengedResource)
                {
                    markerBuilding.AddResourceToBuilding(resourceID, resourceAmount);
                }
                else
                {
                    markerBuilding.AddResourcesToBuilding(_resources);

                    if (!actionDraft.doNotDestroyMarkerOnComplete)
                    {
                        markerBuilding.OnScavenged += MarkersController.HideMarkerAtBuilding;
                    }
                }
            }
        }

        private void CompleteResearch(ResearchID research)
        {
            _researchController.SetResearchState(research, ResearchStates.completed);
        }

        private void UnlockResearchType(ResearchTypeID researchType)
        {
            _researchController.UnlockResearchType(researchType);
        }

        /// <summary>
        /// The wait comes from hourRange when changeToHourRange is set, otherwise from hourToWait.
        /// Now plus the wait is then split into day and hour: hour 20 plus a 10-hour wait gives 30,
        /// so endDay is today plus 1 and endHour is 6.
        /// </summary>
        private void StartNewTimer(ActionDraft actionDraft)
        {
            float hourToWait = actionDraft.changeToHourRange
                ? Random.Range(actionDraft.hourRange.x, actionDraft.hourRange.y)
                : actionDraft.hourToWait;

            float endHour = TimeController.Hour + hourToWait;
            int endDay = TimeController.Day + (int)(endHour / 24);
            endHour = endHour % 24;
            // The action's own id becomes the timer id, which RemoveTimer matches against.
            ActionTimer actionTimer = new ActionTimer(endHour, endDay, actionDraft.actionToRunId, actionDraft.Id);

            activeTimers.Add(actionTimer);

            PrintLog($"Add new timer: {actionTimer.Id} to run action: {actionTimer.ActionToRunId} at hour: {endHour} of day: {endDay}");
        }

        [UsedImplicitly]
        public bool UnlockContentById(string contentId)
        {
            SaveHandler.SaveData.ContentStateController.UnlockContentById(contentId);

            return true;
        }

        [UsedImplicitly]
        public bool LockContentById(string contentId)
        {
            SaveHandler.SaveData.ContentStateController.LockContentById(contentId);

            return true;
        }
        
        /// <summary>
        /// Finds the adopt-type building draft with the matching id and hands it to the building
        /// controller's adapt cursor.
        /// </summary>
        private void PrepareToAdapt(string actionDraftBuildingId)
        {
            PlaceableObjectDraft adaptBuilding = BuildingsDatas.Instance.GetBuildingsByTypes(PlaceableObjectType.AdoptBuilding).Find(x => x.Id == actionDraftBuildingId);
            _buildingsController.PrepareAdaptCursor(buildingDraft: adaptBuilding);
        }

        /// <summary>
        /// Resolves the spawn position first and gives up with an error when none is found. An
        /// immediate spawn gets its own coroutine at once, so several can run side by side. Other
        /// spawns join the queue, and a draining coroutine is started only if none is already
        /// running.
        /// </summary>
        private void SpawnHorde(ActionDraft actionDraft)
        {
            SpawnSystem.SpawnSystemController.MarkerPositionResult markerPositionResult =
                _spawnSystemController.GetMarkerPosition(actionDraft.spawnSettings);
            
            if (markerPositionResult == null)
            {
                Debug.LogError($"CAN'T FIND A POSITION FOR THE HORDE! {actionDraft.Id}");
                return;
            }

            if (actionDraft.spawnImmidietly)
            {
                StartCoroutine(SpawnGroupFromAction(actionDraft, markerPositionResult));
                return;
            }

            _hordesToSpawnSettings.Enqueue(new HordeSpawnSettings(actionDraft, markerPositionResult));

            if (_hordesSpawningCoroutine != null)
            {
                return;
            }

            _hordesSpawningCoroutine = StartCoroutine(StartSpawnHordes());
        }

        /// <summary>
        /// Waits one frame before the first spawn, then spawns the queued hordes one at a time,
        /// each finishing fully before the next, with an extra frame between them. Clearing the
        /// handle at the end lets the next queued SpawnHorde start a new drain.
        /// </summary>
        private IEnumerator StartSpawnHordes()
        {
            yield return null;

            while (_hordesToSpawnSettings.Count > 0)
            {
                HordeSpawnSettings hordeSpawnSettings = _hordesToSpawnSettings.Dequeue();
                yield return SpawnGroupFromAction(hordeSpawnSettings.ActionDraft, hordeSpawnSettings.MarkerPositionResult);
                yield return null;
            }

            _hordesSpawningCoroutine = null;
        }

        /// <summary>
        /// Spawns between hordeCount.x and hordeCount.y groups inclusive: integer Random.Range
        /// excludes its maximum, and the y + 1 compensates. For example, (2, 4) gives 2, 3 or 4
        /// groups. Each group is followed by the cached one-second wait.
        /// </summary>
        private IEnumerator SpawnGroupFromAction(ActionDraft actionDraft,
            SpawnSystem.SpawnSystemController.MarkerPositionResult markerPositionResult)
        {
            int count = Random.Range(actionDraft.hordeCount.x, actionDraft.hordeCount.y + 1);

            for (int i = 0; i < count; i++)
            {
                GroupDraft groupDraft = _groupsConfig.GetDraftByName(actionDraft.hordeType);

                // The integer offset runs from -d up to d - 1, so size 10 with d 3 gives 7 to 12.
                // The result is then clamped between 1 and the draft's MaxSize.
                int hordeSize = actionDraft.hordeSize + Random.Range(-actionDraft.hordeSizeMaxDifference, actionDraft.hordeSizeMaxDifference);

                hordeSize = Mathf.Clamp(hordeSize, 1, groupDraft.MaxSize);

                if (actionDraft.includeLevelDifficulty)
                {
                    // With level difficulty included, the size is scaled by the multiplier and
                    // rounded before being clamped again; for example, 10 times 1.5 gives 15.
                    hordeSize = Mathf.Clamp(Mathf.RoundToInt(hordeSize * _gameCustomize.HordeSizeMultiplier), 1, groupDraft.MaxSize);
                }

                float viewRange = actionDraft.viewRange;
                IGroup spawnedHorde;

                // A named group snapshot takes priority. It is rebuilt through GroupBuilder in the
                // marker's building or at the position, using the snapshot's own draft name, and
                // the computed hordeSize is not passed to this branch.
                if (!string.IsNullOrEmpty(actionDraft.groupInfoId))
                {
                    GroupSerializedInfo serializedGroup = _eventsGroupsInfoContainer[actionDraft.groupInfoId];

                    _groupBuilder.LoadGroup(serializedGroup);

                    if (markerPositionResult.Clickable is Building groupBuilding)
                    {
                        _groupBuilder.SetBuilding(groupBuilding);
                    }
                    else
                    {
                        _groupBuilder.SetPosition(markerPositionResult.Position);
                    }

                    spawnedHorde = _groupBuilder.Build(_groupsConfig.GetDraftByName(serializedGroup.GroupDraftName));
                }
                else
                {
                    if (groupDraft.Fraction == Fraction.Infected)
                    {
                        hordeSize = Mathf.RoundToInt(hordeSize);
                    }

                    if (markerPositionResult.Clickable is Building building)
                    {
                        spawnedHorde = _groupBuilder.SpawnGroupInBuilding(building, groupDraft, hordeSize, viewRange);
                    }
                    else if (actionDraft.spawnSettings.ExactPlaceIsExpeditionTile)
                    {
                        VirtualGroup virtualGroup = _virtualGroupsController.Create(groupDraft, hordeSize);
                        virtualGroup.Movement.Teleport(markerPositionResult.Position);
                        spawnedHorde = virtualGroup;
                        virtualGroup.HelpingIds.Add(actionDraft.groupId);
                    }
                    else
                    {
                        // Ground spawns get the basic melee weapon as the default, along with the
                        // action's vehicle type and whether members may leave the vehicle.
                        spawnedHorde = _groupBuilder.SpawnGroupAt(markerPositionResult.Position, groupDraft, hordeSize, ResourceID.eq_basic_melee_weapon,
                            viewRange, vehicleType:actionDraft.VehicleType, canLeaveVehicle:actionDraft.CanLeaveVehicle);
                    }
                }

                // Setup for spawned Group instances: accept immigrants if asked, apply
                // affiliations, tag with the action's groupId, add resources as listed, and set
                // per-member health, weapons and patrol data.
                if (spawnedHorde is Group spawnedGroup)
                {
                    if (spawnedGroup.Fraction == Fraction.Immigrants)
                    {
                        if (actionDraft.acceptImmigrantsAtStart)
                        {
                            _immigrantsController.AcceptSpecificImmigrants(spawnedGroup);
                        }
                    }

                    if (actionDraft.NewAffliction != null)
                    {
                        foreach (FractionAffiliation newAffliction in actionDraft.NewAffliction)
                        {
                            spawnedGroup.AffiliationProvider.Set(newAffliction.Fraction, newAffliction.Affiliation);
                        }
                    }

                    spawnedGroup.HelpingIds.Add(actionDraft.groupId);

                    // Resources are added with their listed quantity here, without the Mathf.Abs
                    // used by the AddResources action.
                    if (actionDraft.resources != null)
                    {
                        foreach (ResourceAmount resource in actionDraft.resources)
                        {
                            spawnedGroup.ResourcesContainer.AddResource(resource.ResourceID, resource.Quantity);
                        }
                    }

                    // membersHq gives a health range per member by index. Only the first
                    // min(length, member count) members are touched, so three ranges on a
                    // two-member group set two of them.
                    if (!actionDraft.membersHq.IsNullOrEmpty())
                    {
                        for (int j = 0; j < actionDraft.membersHq.Length; j++)
                        {
                            if (j >= spawnedHorde.ICharacters.Count)
                            {
                                break;
                            }

                            Vector2 hqData = actionDraft.membersHq[j];
                            spawnedHorde.ICharacters[j].Health.SetHealthAmount01(Random.Range(hqData.x, hqData.y));
                        }
                    }

                    AssignWeaponFromActionDraft(actionDraft, spawnedGroup);

                    if (actionDraft.patrolRange > 0)
                    {
                        spawnedGroup.PatrolRange = actionDraft.patrolRange;
                    }

                    if (actionDraft.usePatrolOrigin)
                    {
                        spawnedGroup.MarkPatrolOrigin();
                    }

                    // Waits one frame after the setup before targeting and giving the action's
                    // order.
                    yield return null;

                    SetGroupTarget(spawnedGroup, actionDraft);

                    // OrderType.None means no order is given. A draft that fails to resolve is
                    // dropped here without a log, unlike in the GiveOrder action.
                    if (actionDraft.OrderDraft.Type != OrderType.None)
                    {
                        Order order = _orderDraftResolver.Resolve(actionDraft.OrderDraft);

                        if (order != null)
                        {
                            spawnedGroup.OrdersHandlers.GiveOrder(order);
                        }
                    }
                }

                yield return _waitForSpawnHorde;
            }
        }

        /// <summary>
        /// Does nothing unless a default weapon or a per-member list is given. Each member that
        /// still holds the default melee weapon gets the membersWeapon entry at its index, or
        /// weaponId past the end of that list. For example, two listed weapons on four members give
        /// members 0 and 1 their listed weapons and members 2 and 3 weaponId. Unknown ids are
        /// skipped, and weapons that use ammunition start with maximum ammo.
        /// </summary>
        private static void AssignWeaponFromActionDraft(ActionDraft actionDraft,
            Group horde)
        {
            if (actionDraft.weaponId == ResourceID.None && actionDraft.membersWeapon.IsNullOrEmpty())
            {
                return;
            }

            for (int charIdx = 0; charIdx < horde.Characters.Count; charIdx++)
            {
                Character character = horde.Characters[charIdx];

                if (!character.ItemsContainer.HasDefaultMeleeWeapon())
                {
                    continue;
                }

                Weapon weapon = ResourcesDataContainer.Instance.GetWeaponById(actionDraft.membersWeapon.Length > charIdx
                    ? actionDraft.membersWeapon[charIdx]
                    : actionDraft.weaponId);

                if (weapon == null)
                {
                    continue;
                }

                character.ItemsContainer.WeaponHandler.AssignWeapon(weapon, false);

                if (weapon.UsesAmmunition())
                {
                    character.ItemsContainer.AmmunitionHandler.SetMaxAmmo();
                }
            }
        }

        /// <summary>
        /// Only infected groups are aimed. AdaptedBuilding searches adapted buildings from the end
        /// for the target draft id: an HQ becomes the target, while any other match gets a forced
        /// move order to its closest entrance. Squad picks a random squad and Marker moves to the
        /// marker. None, a missing marker or no matching building leaves the group without a
        /// target.
        /// </summary>
        private void SetGroupTarget(Group group, ActionDraft actionDraft)
        {
            if (group.Fraction != Fraction.Infected)
            {
                return;
            }

            ITargetable targetable = null;

            switch (actionDraft.startTargetType)
            {
                case LocationTargetType.AdaptedBuilding:
                    for (int i = _buildingsController.AdaptedBuildings.Count - 1; i > -1; i--)
                    {
                        if (_buildingsController.AdaptedBuildings[i].Draft.Id != actionDraft.buildingTargetId)
                        {
                            continue;
                        }

                        if (_buildingsController.AdaptedBuildings[i].Draft.IsHq)
                        {
                            targetable = _buildingsController.AdaptedBuildings[i];
                            break;
                        }

                        group.OrdersHandlers.GiveOrder(
                            new MoveOrder(
                                _buildingsController.AdaptedBuildings[i].GetClosestEntrance(group.Position), true));
                        return;
                    }

                    break;

                case LocationTargetType.Squad:
                    if (SquadsController.AllSquadCount > 0)
                    {
                        // Integer Random.Range excludes the maximum, so any index from 0 to
                        // AllSquadCount - 1 can be picked.
                        targetable = _squadsController.GetSquadByIdx(Random.Range(0, SquadsController.AllSquadCount));
                    }

                    break;

                case LocationTargetType.Marker:
                    EventMarker targetMarker = MarkersController.GetMarkerById(actionDraft.markerId);
                    
                    if (!targetMarker)
                    {
                        break;
                    }

                    group.OrdersHandlers.GiveOrder(new MoveOrder(targetMarker.transform.position, true));

                    return;

                // Case order does not matter in a C# switch, so None still reaches its own case
                // below.
                default:
                    throw new ArgumentOutOfRangeException();

                case LocationTargetType.None:
                    break;
            }

            if (targetable != null)
            {
                group.TargetHandler.SetTarget(targetable, false);
            }
        }

        /// <summary>
        /// Places a marker at the resolved spawn position with the spawn settings' id, the action's
        /// visibility and its mission link. If no position is found, no marker is made and nothing
        /// is logged.
        /// </summary>
        private void GenerateMarker(ActionDraft actionDraft)
        {
            SpawnSystem.SpawnSystemController.MarkerPositionResult markerPositionResult =
                _spawnSystemController.GetMarkerPosition(actionDraft.spawnSettings);

            if (markerPositionResult != null)
            {
                SpawnSettings spawnSettings = actionDraft.spawnSettings;
                MarkersController.SpawnMarker(markerPositionResult.Position,
                    spawnSettings.MarkerId, actionDraft.markerHidden, markerPositionResult.Clickable, spawnSettings.ExactPlaceToSpawn, actionDraft.missionId, spawnSettings);
            }
        }

        /// <summary>
        /// Ends every active event whose start actions launched a mission with this id, raising
        /// OnEventEnded for each. It scans from the end because RemoveActiveEvent removes entries
        /// from ActiveEvents.
        /// </summary>
        private void EndEventByMissionId(string missionId)
        {
            for (int i = ActiveEvents.Count - 1; i > -1; i--)
            {
                EventDraft eventDraft = ActiveEvents[i];

                foreach (ActionDraft actionDraft in eventDraft.actionsOnStart)
                {
                    if (actionDraft.mission == null)
                    {
                        continue;
                    }

                    if (actionDraft.mission.Id != missionId)
                    {
                        continue;
                    }

                    string eventId = eventDraft.Id;
                    RemoveActiveEvent(eventId);
                    OnEventEnded?.Invoke(eventId);
                }
            }
        }

        private void RemoveActiveEvent(string eventId)
        {
            PrintLog($"event {eventId} ended");
            RemoveEventFromList(eventId, ActiveEvents);
        }

        /// <summary>
        /// Used by StartEvent actions. It goes through TryRunEvent, so the trigger-less rule,
        /// conditions and slot check all apply.
        /// </summary>
        private void LoadAndRunEvent(string id)
        {
            TryRunEvent(_eventsLoader.GetEventById(id));
        }

        /// <summary>
        /// Refuses to start a second copy of a mission id that is already active. MissionStart is
        /// raised before the loaded mission is checked, and on success TryCompleteObjectives is
        /// called on it at once.
        /// </summary>
        [UsedImplicitly]
        public bool StartMission(string id)
        {
            if (activeMissions.Exists(x => x.Id == id))
            {
                Debug.LogError($"Mission with id: {id} is currently active!");
                return false;
            }

            Missions.Mission loadedMission = LoadAndRunMission(id);
            MissionStart?.Invoke(loadedMission);

            if (loadedMission)
            {
                loadedMission.TryCompleteObjectives();
                return true;
            }

            Debug.LogError($"Failed to load a mission: id: {id}!");
            return false;
        }

        /// <summary>
        /// An empty marker id places the civilians at the HQ. Otherwise they appear at the marker's
        /// building, and ImmigrantsTaken grows by the whole-number count. Always returns true.
        /// </summary>
        [UsedImplicitly]
        public bool AddCivilians(float count, string markerId)
        {
            if (string.IsNullOrEmpty(markerId))
            {
                AddCiviliansToHq(count);
            }
            else
            {
                AddCiviliansToMarker((int)count, markerId);
                _immigrantsController.ImmigrantsTaken += (int)count;
            }

            return true;
        }

        /// <summary>
        /// Workers appear at the building's first entrance, and each gets one new-citizen mood
        /// modifier; nothing is created if the marker has no building.
        /// </summary>
        private void AddCiviliansToMarker(int count, string markerId)
        {
            Building building = MarkersController.GetMarkerById(markerId)?.Clickable as Building;

            if (building != null)
            {
                _workersController.CreateNewWorkers(count, building.GetEntrances()[0]);
                for (int i = 0; i < count; i++)
                {
                    _moodController.AddNewCitizenModifier();
                }
            }
        }

        [UsedImplicitly]
        public bool AddCiviliansToHq(float count)
        {
            Building hq = BuildingsController.MainHeadquarter;
            
            if (hq)
            {
                _workersController.CreateNewWorkers((int)count, hq.GetEntrances()[0]);
                for (int i = 0; i < count; i++)
                {
                    _moodController.AddNewCitizenModifier();
                }
                
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Loads the mission and registers it through InitMission, runs its start actions, and only
        /// then starts its objectives and subscribes to their completion. So the start actions run
        /// before any objective is live.
        /// </summary>
        public Missions.Mission LoadAndRunMission(string missionId)
        {
            Missions.Mission mission = EventsSystemSerializer.LoadMission(missionId);
            InitMission(mission);
            PrintLog("mission " + missionId + " started");

            foreach (ActionDraft actionDraft in mission.ActionsOnStart)
            {
                RunAction(actionDraft);
            }

            foreach (ObjectiveExpression expression in mission.ObjectiveExpressions)
            {
                InitMissionObjective(mission, expression.objective);
            }

            return mission;
        }

        /// <summary>
        /// Starts the objective with the controllers it uses, and routes its completion to
        /// HandleObjectiveFinish for this mission.
        /// </summary>
        public void InitMissionObjective(Missions.Mission mission, Objective objective)
        {
            objective.Run(MarkersController, _signalBus, _viewLayersController, _researchController);

            objective.OnComplete += (() => HandleObjectiveFinish(objective.Id, mission));
        }

        /// <summary>
        /// Registers the mission as active, loads the fail condition that UpdateMissions checks,
        /// and creates the mission's UI panel.
        /// </summary>
        public void InitMission(Missions.Mission loadedMission)
        {
            activeMissions.Add(loadedMission);
            loadedMission.LoadFailCondition();
            _objectiveCanvas.SpawnNewMissionPanel(loadedMission);
        }

        /// <summary>
        /// Plays the objective sound, then returns while any required objective is still
        /// incomplete. When only optional ones remain, it completes the first of them and returns.
        /// The mission ends with Success only on a call that finds every objective complete, and a
        /// mission with no objectives never ends here.
        /// </summary>
        private void HandleObjectiveFinish(string completedObjectiveId, Missions.Mission relatedMission)
        {
            _soundEffectsHandler.PlayObjectiveComplete();

            if (relatedMission.ObjectiveExpressions.Count == 0)
            {
                return;
            }

            foreach (ObjectiveExpression expression in relatedMission.ObjectiveExpressions)
            {
                if (expression.objective.Completed == false && expression.objective.Optional == false)
                {
                    return;
                }
            }

            foreach (ObjectiveExpression expression in relatedMission.ObjectiveExpressions)
            {
                if (expression.objective.Completed == false && expression.objective.Optional)
                {
                    expression.objective.Complete();
                    return;
                }
            }

            EndMission(relatedMission, MissionResult.Success);
        }

        /// <summary>
        /// Order matters here. The end actions run first, then OnMissionComplete listeners are
        /// told, then the mission leaves activeMissions and the events that launched it end, and
        /// finally the mission raises its own end notification.
        /// </summary>
        private void EndMission(Missions.Mission mission, MissionResult result)
        {
            PrintLog($"mission {mission.Id} ended : success {result}");
            RunEndActions(mission, result);
            OnMissionComplete?.Invoke(mission.Id, result);
            RemoveActiveMission(mission.Id);
            EndEventByMissionId(mission.Id);
            mission.InvokeMissionEnded(result);
        }

        /// <summary>
        /// Undecided runs no actions; any other unrecognised value throws.
        /// </summary>
        private void RunEndActions(Missions.Mission mission, MissionResult result)
        {
            switch (result)
            {
                case MissionResult.Success:
                    RunActions(mission.ActionsOnSuccess);
                    break;
                case MissionResult.Fail:
                    RunActions(mission.ActionsOnFail);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
                case MissionResult.Undecided:
                    break;
            }
        }

        private void RunActions(IList<ActionDraft> actions)
        {
            foreach (ActionDraft actionDraft in actions)
            {
                RunAction(actionDraft);
            }
        }

        /// <summary>
        /// Removes only the last active mission with this id.
        /// </summary>
        private void RemoveActiveMission(string id)
        {
            for (int i = activeMissions.Count - 1; i > -1; i--)
            {
                if (activeMissions[i].Id != id)
                {
                    continue;
                }

                activeMissions.RemoveAt(i);
                break;
            }
        }

        public bool IsEventLaunched(string id)
        {
            for (int i = 0; i < ActiveEvents.Count; i++)
            {
                if (ActiveEvents[i].Id == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A Success result completes every objective instead of ending the mission directly,
        /// leaving the end to the objective-completion path. Any other result ends the mission at
        /// once, and an unknown id is only logged.
        /// </summary>
        public void EndMission(string id, MissionResult result)
        {
            Missions.Mission mission = GetMission(id);

            if (mission == null)
            {
                Debug.LogError($"Didn't found mission with id {id}");
                return;
            }

            if (result == MissionResult.Success)
            {
                foreach (ObjectiveExpression expression in mission.ObjectiveExpressions)
                {
                    expression.objective.Complete();
                }
            }
            else
            {
                EndMission(mission, result);
            }
        }

        /// <summary>
        /// Returns null when no active mission has the id.
        /// </summary>
        [CanBeNull]
        private Missions.Mission GetMission(string id)
        {
            for (int i = activeMissions.Count - 1; i > -1; i--)
            {
                Missions.Mission mission = activeMissions[i];

                if (mission.Id == id)
                {
                    return mission;
                }
            }

            return null;
        }

        /// <summary>
        /// Completes every objective of every active mission. It iterates backwards because
        /// completing objectives can end missions and remove them from the list.
        /// </summary>
        public void CompleteActiveMissions()
        {
            for (int i = activeMissions.Count - 1; i > -1; i--)
            {
                foreach (ObjectiveExpression expression in activeMissions[i].ObjectiveExpressions)
                {
                    expression.objective.Complete();
                }
            }
        }

        /// <summary>
        /// Indexes the pool directly, so an out-of-range index throws the list's
        /// ArgumentOutOfRangeException.
        /// </summary>
        public EventDraft EventFromPool(int index)
        {
            return EventsPool[index];
        }


        /// <summary>
        /// Enabling calls Init, which does nothing after its first run; disabling only sets the
        /// flag that Update and ConditionMet check. The state goes to PlayerPrefs only when
        /// saveInPrefs is set, and Awake reads it in the next session.
        /// </summary>
        public void SetActive(bool activeState, bool saveInPrefs)
        {
            Disabled = !activeState;

            if (activeState)
            {
                Init();
            }

            if (saveInPrefs)
            {
                PlayerPrefsExtension.SetBool(EventSystemDisabledKey, Disabled);
            }
        }

        [UsedImplicitly]
        public bool StartAction(string actionId)
        {
            ActionDraft actionDraft = EventsSystemSerializer.LoadAction(actionId);
            RunAction(actionDraft);
            return true;
        }

        private void StartAction(StartActionSignal signal)
        {
            StartAction(signal.ID);
        }

        /// <summary>
        /// Returns false when the marker is missing; otherwise centers the camera on the marker's
        /// transform.
        /// </summary>
        [UsedImplicitly]
        public bool CenterCameraOnMarker(string markerId)
        {
            EventMarker marker = MarkersController.GetMarkerById(markerId);
            if (!marker) return false;

            GameCamera.Active.CenterOnObjectWithCamZoom(marker.transform);

            return true;
        }

        /// <summary>
        /// Centers the camera on the first group carrying the id, and returns false if no group
        /// does.
        /// </summary>
        [UsedImplicitly]
        public bool CenterCameraOnGroup(string groupId)
        {
            foreach (Group group in _groupsController.Groups)
            {
                if (!group.HasId(groupId))
                {
                    continue;
                }

                GameCamera.Active.CenterOnObjectWithCamZoom(group.transform);

                return true;
            }

            return false;
        }

        /// <summary>
        /// If the research has a completion event id, that event is added to the pool; then the
        /// research's completion actions run in order.
        /// </summary>
        private void OnResearchCompleted(Research research)
        {
            ResearchData researchData = research.GetResearchData();

            if (researchData.IdEventOnComplete.Length > 0)
            {
                LoadAndAddToEventPool(researchData.IdEventOnComplete);
            }

            foreach (ActionDraft actionDraft in researchData.ActionsOnComplete)
            {
                RunAction(actionDraft);
            }
        }

        /// <summary>
        /// These three static events are shared across instances and cleared in OnDestroy;
        /// MissionStart and ActionRun are per instance.
        /// </summary>
        public static event Action<string> OnEventAppeared;
        public static event Action<string> OnEventEnded;
        public event Action<Missions.Mission> MissionStart;
        public static event Action<string, MissionResult> OnMissionComplete;
        public event Action<ActionDraft> ActionRun;
        /// <summary>
        /// Exposes the pool size and collaborators to code that is handed this controller, such as
        /// the condition checks that receive it.
        /// </summary>
        public int EventsPoolCount => EventsPool.Count;
        public StockroomsController StockroomsController => _stockroomsController;
        public ResearchController ResearchController => _researchController;
        public BuildingsController BuildingsController => _buildingsController;
        public EventsGroupsInfoContainer EventsGroupsInfoContainer => _eventsGroupsInfoContainer;
        public IReadOnlyList<Missions.Mission> ActiveMissions => activeMissions;
        public EventMethods.EventMethodInvoker EventMethodInvoker => _eventMethodInvoker;
    }
}
