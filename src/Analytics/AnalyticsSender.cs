/*
 * Collects gameplay statistics and sends them as named analytics events through
 * AnalyticsHandler.Instance.Send. This Unity component gets its collaborators through Zenject
 * injection, subscribes to their events and signals in Init, and removes those subscriptions in
 * OnDestroy. Group and death callbacks fill per-day counters, and Update collects frame-rate
 * samples; SendDailyStats sends both and resets them when the day changes. As action drafts run,
 * the class also builds a map from game events to the transmissions and missions they start, so
 * dialogue and mission reports can carry the id of the event behind them. Most senders share one
 * parameter dictionary, clearing and refilling it before each send.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Controllers.Weather;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Data;
using EventsSystem;
using EventsSystem.Actions;
using EventsSystem.Missions;
using EventsSystem.Triggers;
using Gameplay.Buildings;
using GameCustomization;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Player.Workers;
using Gameplay.Vehicles;
using MapEssentials;
using Serialization;
using Settings;
using TransmissionSystem;
using UI.EscapeWindow;
using UnityEngine;
using Zenject;

namespace Analytics
{
    public class AnalyticsSender : MonoBehaviour
    {
        /// <summary>
        /// Field-injected dependencies. SetResourcesToSend reads _economyConfig during Awake, and
        /// the daily and event senders read the other three.
        /// </summary>
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private GameCustomize _gameCustomize;
        [Inject] private EconomyConfig _economyConfig;
        [Inject] private WeatherController _weatherController;
        
        private GroupsController _groupsController;
        private DeadCharactersController _deadCharactersController;
        private TimeController _timeController;
        private EventsSystemController _eventsSystemController;
        private TransmissionManager _transmissionManager;
        private DialogueManager _dialogueManager;
        private ResearchController _researchController;
        private GameOverController _gameOverController;
        private SignalBus _signalBus;

        /// <summary>
        /// Keyed by game event id. Each list holds one container per start action of that event,
        /// and the container grows as the missions and transmissions traced back to that action are
        /// attached.
        /// </summary>
        private Dictionary<string, List<EventActionsContainer>> _eventsActionsRelated =
            new Dictionary<string, List<EventActionsContainer>>();

        /// <summary>
        /// Transmission id to event id, and mission id to event id. The first match recorded for a
        /// key is kept and later ones are ignored.
        /// </summary>
        private Dictionary<string, string> _matchedEventsTranssmisions = new Dictionary<string, string>();
        private Dictionary<string, string> _matchedEventsMissions = new Dictionary<string, string>();

        /// <summary>
        /// customizeParams is built on first use in SendResourcesStats and reused for every
        /// RESOURCE_STATE send. dialogueParams is built in Awake and reused by both dialogue
        /// senders.
        /// </summary>
        private Dictionary<string, object> customizeParams;
        private Dictionary<string, object> dialogueParams;

        /// <summary>
        /// Both are set when a dialogue line finishes playing. TryMatchMissionToEvent reads them to
        /// link a mission started by that line's end action.
        /// </summary>
        private DialogueLine _lastLinePlayed;
        private Dialogue _lastActiveDialouge;

        /// <summary>
        /// Frame-rate sampling. The timer counts down from SecondsToCollectFps, and _fpsSum gains
        /// one sample each time the timer expires. _elapsedSeconds measures the whole span so
        /// SendFps can turn the sum into an average.
        /// </summary>
        private const float SecondsToCollectFps = 1;
        private float _secondsTimerToCollectFps;
        private float _fpsSum;
        private float _elapsedSeconds;

        /// <summary>
        /// Per-day counters. OnGroupAdded and OnCharacterDeath raise them, and each is reset to
        /// zero right after its daily send.
        /// </summary>
        private int _infectedKilledCurrentDay;
        private int _infectedSpawnedCurrentDay;
        private int _immigrantsGroupsSpawnedCurrentDay;
        private int _banditsGroupsSpawnedCurrentDay;

        private List<ResourceID> _resourcesInfoToSend;

        /// <summary>
        /// Shared by most senders. Each sender clears it before adding keys, so no sender can rely
        /// on keys left by another.
        /// </summary>
        private Dictionary<string, object> analyticsParams = new Dictionary<string, object>();

        /// <summary>
        /// Structures restored from a save. OnStructureDone skips them, so a loaded game does not
        /// report their completion a second time.
        /// </summary>
        private List<SerializedStructureInfo> _saveLoadedBuildings = new List<SerializedStructureInfo>();

        /// <summary>
        /// Runs before Init subscribes to anything, so the dialogue senders and SendResourcesStats
        /// find the state they depend on already built.
        /// </summary>
        private void Awake()
        {
            InitDialogueParams();
            SetResourcesToSend();
        }

        /// <summary>
        /// Zenject calls this with the method-injected dependencies. Each subscription made here is
        /// removed again in OnDestroy.
        /// </summary>
        [Inject]
        public void Init(TimeController timeController, DialogueManager dialogueManager,
            EventsSystemController eventsSystemController, GameOverController gameOverController,
            TransmissionManager transmissionManager, SignalBus signalBus, DeadCharactersController deadCharactersController,
            GroupsController groupsController, ResearchController researchController)
        {
            _timeController = timeController;
            _timeController.OnDayChanged += SendDailyStats;

            _dialogueManager = dialogueManager;
            _dialogueManager.OnPlayLine += OnDialougeLinePlay;
            _dialogueManager.OnLinePlayed += OnDialougeLinePlayed;

            // The save snapshot is read once here. Union drops entries that appear both among
            // buildings with interaction and buildings marked for scavenge. Clear keeps a repeated
            // Init call from doubling the list.
            if (SaveHandler.SaveData?.BuildingsControllerSerialized != null)
            {
                _saveLoadedBuildings.Clear();
                _saveLoadedBuildings.AddRange(SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsWithInteraction
                    .Union<SerializedStructureInfo>(SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsMarkedForScavenge));
            }

            _signalBus = signalBus;
            signalBus.Subscribe<StructureStateChangedSignal>(OnStructureStateChanged);

            // This event is static. OnDestroy unsubscribes from it, and the same holds for the
            // other static events and the signal subscriptions below.
            SquadsController.OnNewSquadSpawned += OnNewSquadSpawned;

            _gameOverController = gameOverController;
            gameOverController.OnFail += OnFail;

            _eventsSystemController = eventsSystemController;
            _eventsSystemController.MissionStart += OnMissionStart;
            EventsSystemController.OnMissionComplete += OnMissionComplete;
            _eventsSystemController.ActionRun += OnActionRun;
            EventsSystemController.OnEventAppeared += OnEventAppeared;
            EventsSystemController.OnEventEnded += SendOnEventEnded;

            _transmissionManager = transmissionManager;
            _transmissionManager.TransmissionStarted += OnTransmissionStarted;

            _deadCharactersController = deadCharactersController;
            _deadCharactersController.CharacterDeath += OnCharacterDeath;

            _groupsController = groupsController;
            _groupsController.GroupAdded += OnGroupAdded;

            _researchController = researchController;
            _researchController.OnResearchCompleted += OnResearchCompleted;

            // Starts the first frame-rate countdown at one second.
            InitFpsTimer();

            signalBus.Subscribe<GroupDiedSignal>(OnGroupDied);
        }

        /// <summary>
        /// Bandit and immigrant arrivals count groups, while infected arrivals count characters. A
        /// group of 8 infected adds 8 to _infectedSpawnedCurrentDay, but a bandit group of 8 adds
        /// only 1. Other fractions are ignored.
        /// </summary>
        private void OnGroupAdded(Group group)
        {
            switch (group.Fraction)
            {
                case Fraction.Bandits:
                case Fraction.Bandits_ransom:
                    _banditsGroupsSpawnedCurrentDay++;
                    break;

                case Fraction.Infected:
                    _infectedSpawnedCurrentDay += group.Characters.Count;
                    break;

                case Fraction.Immigrants:
                    _immigrantsGroupsSpawnedCurrentDay++;
                    break;
            }
        }

        private void OnCharacterDeath(Character character)
        {
            if (character.Type == CharacterType.Infected) _infectedKilledCurrentDay++;
        }

        private void OnTransmissionStarted(string transmissionId)
        {
            SendOnTransmissionStarted(transmissionId);
        }

        /// <summary>
        /// Matching runs before the send, so MISSION_STARTED can already carry any event id found
        /// for this mission.
        /// </summary>
        private void OnMissionStart(Mission mission)
        {
            TryMatchMissionToEvent(mission);

            SendMissionEvent("MISSION_STARTED", mission.Id);
        }

        /// <summary>
        /// Results other than Success and Fail send nothing.
        /// </summary>
        private void OnMissionComplete(string missionId, MissionResult result)
        {
            switch (result)
            {
                case MissionResult.Success:
                    SendMissionEvent("MISSION_SUCCESS", missionId);
                    break;
                case MissionResult.Fail:
                    SendMissionEvent("MISSION_FAILED", missionId);
                    break;
            }
        }

        /// <summary>
        /// Links a newly started mission to a game event when the mission was started by the end
        /// action of the last played dialogue line. The dialogue's ID is looked up in the
        /// transmission map to find the event. The container in that event that holds the
        /// dialogue's StartTransmission action then receives the StartMission action and the
        /// mission's own start actions, so later chains can be matched too. Any missing link exits
        /// without recording anything: no line played, no end action, the mission id not in the end
        /// action, or the dialogue not matched.
        /// </summary>
        private void TryMatchMissionToEvent(Mission mission)
        {
            if (_lastLinePlayed == null)
            {
                return;
            }

            string missionId = mission.Id;
            if (_lastLinePlayed.ActionOnEnd == null)
            {
                return;
            }

            // The mission id must appear in the line's end action, checked with Contains.
            if (!_lastLinePlayed.ActionOnEnd.Contains(missionId))
            {
                return;
            }

            if (_matchedEventsTranssmisions.TryGetValue(_lastActiveDialouge.ID, out string eventId))
            {
                EventActionsContainer.EventActionData dialougeActionInvoker =
                    new EventActionsContainer.EventActionData(_lastActiveDialouge.ID,
                        ActionType.StartTransmission);
                // Only the first container holding the dialogue's invoker is extended, because the
                // return ends the search there.
                foreach (var eventActionContainer in _eventsActionsRelated[eventId])
                {
                    if (eventActionContainer.ContainsActionInvoker(dialougeActionInvoker))
                    {
                        eventActionContainer.AddEventAction(new EventActionsContainer.EventActionData(missionId,
                            ActionType.StartMission));

                        AddActions(mission.ActionsOnStart, eventActionContainer);
                        AddActions(mission.ActionsOnSuccess, eventActionContainer);
                        AddActions(mission.ActionsOnFail, eventActionContainer);
                        MatchMissionToEvent(missionId, eventId);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies only StartMission and StartTransmission actions from one of a mission's action
        /// lists. A null or empty list adds nothing.
        /// </summary>
        private void AddActions(List<ActionDraft> actions, EventActionsContainer actionContainer)
        {
            if (actions == null || actions.Count == 0)
            {
                return;
            }

            foreach (var action in actions)
            {
                if (action.actionType == ActionType.StartMission ||
                    action.actionType == ActionType.StartTransmission)
                {
                    actionContainer.AddEventAction(action);
                }
            }
        }

        /// <summary>
        /// CurrentDialogue is read at the moment the line ends, so _lastActiveDialouge pairs with
        /// the line that just played.
        /// </summary>
        private void OnDialougeLinePlayed(DialogueLine dialogueLine)
        {
            _lastActiveDialouge = _dialogueManager.CurrentDialogue;
            _lastLinePlayed = dialogueLine;
        }

        /// <summary>
        /// StartEvent registers the event's start actions. The three chaining types are attached to
        /// whichever tracked container already holds their invoker. All other action types are
        /// ignored.
        /// </summary>
        private void OnActionRun(ActionDraft actionDraft)
        {
            switch (actionDraft.actionType)
            {
                case ActionType.StartEvent:
                    AddEvent(actionDraft.eventDraft);
                    break;
                case ActionType.StartMission:
                case ActionType.StartTransmission:
                case ActionType.StartTimerForAction:
                    AddToActionDrafts(actionDraft);
                    break;
            }
        }

        /// <summary>
        /// Registers an event only once. An event with no start actions, or one already tracked, is
        /// skipped. Each start action gets its own container seeded with that action, so an event
        /// with 3 start actions gets a list of 3 containers. OnActionRun and OnEventAppeared both
        /// call this, and the ContainsKey check stops the second call from adding a duplicate.
        /// </summary>
        private void AddEvent(EventDraft eventDraft)
        {
            if (eventDraft.actionsOnStart.Count == 0)
            {
                return;
            }

            if (_eventsActionsRelated.ContainsKey(eventDraft.Id))
            {
                return;
            }

            _eventsActionsRelated.Add(eventDraft.Id, new List<EventActionsContainer>(eventDraft.actionsOnStart.Count));

            foreach (ActionDraft action in eventDraft.actionsOnStart)
            {
                EventActionsContainer eventActionsContainer =
                    new EventActionsContainer(new List<EventActionsContainer.EventActionData>());

                eventActionsContainer.AddEventAction(action);
                _eventsActionsRelated[eventDraft.Id].Add(eventActionsContainer);
            }
        }

        /// <summary>
        /// Searches every tracked event, going through each list from its end. The action is
        /// attached to the first container whose invoker matches, and then the search stops, so one
        /// action is attached to at most one container. For a StartTransmission action, the
        /// transmission is also recorded as belonging to that event, which lets later dialogue
        /// sends find the event id.
        /// </summary>
        private void AddToActionDrafts(ActionDraft actionDraft)
        {
            foreach (KeyValuePair<string, List<EventActionsContainer>> eventActions in _eventsActionsRelated)
            {
                for (int i = eventActions.Value.Count - 1; i >= 0; i--)
                {
                    if (eventActions.Value[i].ContainsActionInvoker(actionDraft))
                    {
                        eventActions.Value[i].AddEventAction(actionDraft);
                        if (actionDraft.actionType == ActionType.StartTransmission)
                        {
                            MatchTransmissionToEvent(actionDraft.transmissionId, eventActions.Key);
                        }

                        return;
                    }
                }
            }
        }

        private void MatchTransmissionToEvent(string transmissionID, string eventID)
        {
            if (_matchedEventsTranssmisions.ContainsKey(transmissionID))
            {
                return;
            }

            _matchedEventsTranssmisions.Add(transmissionID, eventID);
        }

        private void MatchMissionToEvent(string missionID, string eventID)
        {
            if (_matchedEventsMissions.ContainsKey(missionID))
            {
                return;
            }

            _matchedEventsMissions.Add(missionID, eventID);
        }

        private void InitFpsTimer()
        {
            _secondsTimerToCollectFps = SecondsToCollectFps;
        }

        /// <summary>
        /// Runs on the day change, so newDay - 1 is the day that just ended. Most reports use that
        /// day plus the part of the gameplay day returned by GetPartOfGameplayDayRounded(4).
        /// Weather and frame-rate reports get the whole day number instead. Several senders reset
        /// their counters after sending, so the new day's counting starts from zero.
        /// </summary>
        private void SendDailyStats(int newDay)
        {
            int day = newDay - 1;

            float gameplayDay = day + TimeController.GetPartOfGameplayDayRounded(4);

            SendResourcesStats(gameplayDay);
            SendWorkersStats(gameplayDay);
            SendSquadsStats(gameplayDay);
            SendInfectedStats(gameplayDay);
            SendImmigrantsStats(gameplayDay);
            SendBanditsStats(gameplayDay);
            SendWeatherStats(day);
            SendFps(day);
        }

        private void SendResourcesStats(float day)
        {
            // Built on first use. The gameplayDay key is not listed here; the indexer assignment
            // below adds it.
            if (customizeParams == null || customizeParams.Count == 0)
            {
                customizeParams = new Dictionary<string, object>
                {
                    { "difficulty_peopleMultiplier", 0 },
                    { "difficulty_res", 0 },
                    { "citizensCount", 0 },
                    { "squadMembersCount", 0 },
                    { "workersCount", 0 },
                    { "adaptedBuildings", 0 },
                    { "resourceID", "" },
                    { "resourceAmount", 0 },
                    { "tile15_x", "tile15_x" },
                    { "tile15_y", "tile15_y" }
                };
            }
            
            customizeParams["gameplayDay"] = day;
            customizeParams["difficulty_peopleMultiplier"] = _gameCustomize.PeopleCountMultiplier;
            customizeParams["difficulty_res"] = _gameCustomize.ResourcesFoundQuantityMultiplier;
            // citizensCount is workers plus soldiers. With 12 workers and 5 soldiers it is 17.
            customizeParams["citizensCount"] = WorkersController.WorkersCount + SquadsController.SoldiersCount;
            customizeParams["squadMembersCount"] = SquadsController.SoldiersCount;
            customizeParams["workersCount"] = WorkersController.WorkersCount;
            customizeParams["adaptedBuildings"] = BuildingsController.AdaptedBuildingsCount;

            // Sends one RESOURCE_STATE per listed resource, in list order. Only resourceID and
            // resourceAmount change between sends, and every other key is shared.
            for (int i = 0; i < _resourcesInfoToSend.Count; i++)
            {
                ResourceID resourceID = _resourcesInfoToSend[i];

                customizeParams["resourceID"] = resourceID.ToString();
                customizeParams["resourceAmount"] = _stockroomsController.GetResourceCratesCount(resourceID);

                AnalyticsHandler.Instance.Send("RESOURCE_STATE", customizeParams, false);
            }
        }

        /// <summary>
        /// Flattens the resources of every group in the economy config's resource panel into one
        /// list, keeping config order. A resource that appears in two groups is listed twice and so
        /// reported twice.
        /// </summary>
        private void SetResourcesToSend()
        {
            _resourcesInfoToSend = new List<ResourceID>();

            var resourceGroups = _economyConfig.ResourcePanelData.ResourceGroups;
            foreach (var resourceGroup in resourceGroups)
            {
                for (int i = 0; i < resourceGroup.Resources.Length; i++)
                {
                    _resourcesInfoToSend.Add(resourceGroup.Resources[i].ResourceType);
                }
            }
        }

        private void SendWorkersStats(float day)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("difficulty_peopleMultiplier", _gameCustomize.PeopleCountMultiplier);
            analyticsParams.Add("workersCount", WorkersController.WorkersCount);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("WORKERS_COUNT", analyticsParams, false);
        }

        private void SendSquadsStats(float day)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("squadsCount", SquadsController.AllSquadCount);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("SQUAD_COUNT", analyticsParams, false);
        }

        /// <summary>
        /// INF_KILLED and INF_SPAWNED share one dictionary. After the first send, only the two
        /// amount keys are overwritten, so the second report carries the same day, horde multiplier
        /// and tile values.
        /// </summary>
        private void SendInfectedStats(float day)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("difficulty_hordes", _gameCustomize.HordeSizeMultiplier);
            // infectedAmount comes from the dead-characters controller, while infectedAmountDay
            // comes from this class's own daily counter.
            analyticsParams.Add("infectedAmount", _deadCharactersController.deadInfected);
            analyticsParams.Add("infectedAmountDay", _infectedKilledCurrentDay);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("INF_KILLED", analyticsParams, false);

            _infectedKilledCurrentDay = 0;

            analyticsParams["infectedAmount"] = _groupsController.SpawnedInfectedCount;
            analyticsParams["infectedAmountDay"] = _infectedSpawnedCurrentDay;

            AnalyticsHandler.Instance.Send("INF_SPAWNED", analyticsParams, false);

            _infectedSpawnedCurrentDay = 0;
        }

        private void SendImmigrantsStats(float day)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("groupsCount", _immigrantsGroupsSpawnedCurrentDay);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("IMMIGRANTS_COUNT", analyticsParams, false);

            _immigrantsGroupsSpawnedCurrentDay = 0;
        }

        private void SendBanditsStats(float day)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("groupsCount", _banditsGroupsSpawnedCurrentDay);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("BANDITS_COUNT", analyticsParams, false);

            _banditsGroupsSpawnedCurrentDay = 0;
        }

        /// <summary>
        /// Day and night temperatures come from forecast entries 2 and 1, and precipitation comes
        /// from the current weather. All three are rounded to whole numbers with Math.Round's
        /// default to-even rule, so 3.5 becomes 4 and 2.5 becomes 2.
        /// </summary>
        private void SendWeatherStats(float day)
        {
            WeatherState weather = _weatherController.CurrentWeather;
            float temperatureDay = _weatherController.Forecast[2].temperature;
            float temperatureNight = _weatherController.Forecast[1].temperature;
            float precipitations = weather.precipitation;

            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("temperatureDay", (int)System.Math.Round(temperatureDay, 0));
            analyticsParams.Add("temperatureNight", (int)System.Math.Round(temperatureNight, 0));
            analyticsParams.Add("precipitations", (int)System.Math.Round(precipitations, 0));
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("WEATHER_DAILY", analyticsParams, false);
        }

        /// <summary>
        /// Averages the frame-rate samples over elapsed time. Samples of 60, 50 and 40 over 3
        /// elapsed seconds give 150 / 3 = 50. The graphics level is read from PlayerPrefs, falls
        /// back to 5 when the key is unset, and is sent by enum name. The sum and elapsed time
        /// reset afterwards, so each day averages only its own samples.
        /// </summary>
        private void SendFps(float day)
        {
            int fpsSum = (int)(_fpsSum / _elapsedSeconds);
            GraphicsLevel graphicLevel = (GraphicsLevel)PlayerPrefs.GetInt("GraphicLevel", 5);

            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", day);
            analyticsParams.Add("intValue", fpsSum);
            analyticsParams.Add("SplashHighestFps", FpsHandler.FpsOnInit);
            analyticsParams.Add("settingsGraphicsQuality", graphicLevel.ToString());
            analyticsParams.Add("settingsGraphicsAutoSet", SettingsWindow.AutoSetQuality);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("FPS_DAILY_AVERAGE", analyticsParams, false);

            _fpsSum = 0;
            _elapsedSeconds = 0;
        }

        /// <summary>
        /// Reports each played line as a chosen dialogue option, but only while a transmission is
        /// active.
        /// </summary>
        private void OnDialougeLinePlay(DialogueLine dialogueLine)
        {
            string eventID = "";

            if(string.IsNullOrEmpty(_transmissionManager.ActiveDialogueId))
            {
                return;
            }
            // When no event matches, TryGetValue writes null into eventID, replacing the empty
            // initial value, so gameplayEventID is sent as null.
            _matchedEventsTranssmisions.TryGetValue(_transmissionManager.ActiveDialogueId, out eventID);

            float gameplayDay = GetGameplayDay();

            // Only these five keys are rewritten per line. The tile keys keep the values read in
            // InitDialogueParams.
            dialogueParams["transmissionID"] = _transmissionManager.ActiveDialogueId;
            dialogueParams["gameplayOptionID"] = dialogueLine.ID;
            dialogueParams["gameplayDay"] = gameplayDay;
            dialogueParams["gameplayEventID"] = eventID;
            dialogueParams["label"] = dialogueLine.GetDialogOptionText();

            AnalyticsHandler.Instance.Send("DIALOG_OPTION_CHOSEN", dialogueParams, false);
        }

        /// <summary>
        /// Only a change into the Completed state produces a report. All other state changes are
        /// ignored.
        /// </summary>
        private void OnStructureStateChanged(StructureStateChangedSignal signal)
        {
            Structure structure = signal.Structure;
            if (structure.StateMachine.CurrentState.StateType == StructureStateType.Completed)
            {
                OnStructureDone(structure);
            }
        }

        private void OnStructureDone(Structure structure)
        {
            // A linear search by id over the save-loaded list, run once for each completed
            // structure.
            for (int i = 0; i < _saveLoadedBuildings.Count(); i++)
            {
                if (_saveLoadedBuildings[i].Id == structure.GetId())
                {
                    return;
                }
            }

            // A structure that is not a Building reports a surface of 0.
            Building building = structure as Building;

            analyticsParams.Clear();

            analyticsParams.Add("buildingName", structure.Draft.Id);
            analyticsParams.Add("buildingSurface", building == null ? 0 : (long)building.RawBuilding.Data.Surface);
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("BUILD_COMPLETE", analyticsParams, false);
        }

        /// <summary>
        /// A squad whose id appears in the saved squad list counts as restored and is skipped
        /// entirely, including the vehicle subscription. A new squad gets a SQUAD_GETS_IN hook and
        /// a SQUAD_CREATED report.
        /// </summary>
        private void OnNewSquadSpawned(Group squad)
        {
            if (SaveHandler.SaveData?.SquadsControllerSerialized != null)
            {
                var groupsInfo = SaveHandler.SaveData.SquadsControllerSerialized.SquadsInfo;
                for (int i = 0; i < groupsInfo.Count; i++)
                {
                    if (groupsInfo[i].Id == squad.Id)
                    {
                        return;
                    }
                }
            }

            squad.VehicleHandler.OnGroupEnteredVehicle += OnSquadEnterVehicle;

            analyticsParams.Clear();
            analyticsParams.Add("squadsCount", SquadsController.AllSquadCount);
            analyticsParams.Add("squadMembersCount", squad.Characters.Count);
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("SQUAD_CREATED", analyticsParams, false);
        }

        /// <summary>
        /// Silent deaths are neither reported nor logged. Only Player groups send SQUAD_DIES, but
        /// every non-silent death is logged.
        /// </summary>
        private void OnGroupDied(GroupDiedSignal signal)
        {
            if (signal.SilentDeath)
            {
                return;
            }

            // This point is reached by every non-silent death, whatever the group's fraction.
            Group group = signal.Group;

            if (group.Fraction == Fraction.Player)
            {
                analyticsParams.Clear();
                analyticsParams.Add("squadsCount", SquadsController.AllSquadCount);
                analyticsParams.Add("squadMembersCount", group.Characters.Count);
                analyticsParams.Add("gameplayDay", GetGameplayDay());
                analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
                analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

                AnalyticsHandler.Instance.Send("SQUAD_DIES", analyticsParams, false);
            }

            LogPrinter.PrintLog($"Died: {group.Fraction} group of type id: {group.Type} with id: {group.Id}, {string.Join(",", group.HelpingIds)}");
        }

        /// <summary>
        /// Subscribed per squad in OnNewSquadSpawned, so only squads created during this session
        /// report entering a vehicle.
        /// </summary>
        private void OnSquadEnterVehicle(Group group, Vehicle vehicle)
        {
            analyticsParams.Clear();
            analyticsParams.Add("squadsCount", SquadsController.AllSquadCount);
            analyticsParams.Add("label", vehicle.Data.GetId());
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("SQUAD_GETS_IN", analyticsParams, false);
        }

        private void OnFail(GameOverController.FailReason failReason)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("label", failReason.ToString());
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("GAME_FAILED", analyticsParams, false);
        }

        /// <summary>
        /// The event is registered before it is reported. AddEvent ignores it if OnActionRun
        /// already registered it.
        /// </summary>
        private void OnEventAppeared(string eventId)
        {
            AddEvent(_eventsSystemController.GetEventDraftByID(eventId));
            SendOnEventAppeared(eventId);
        }

        private void SendOnEventAppeared(string eventId)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("gameplayEventID", eventId);
            analyticsParams.Add("difficulty_peopleMultiplier", _gameCustomize.PeopleCountMultiplier);
            analyticsParams.Add("difficulty_res", _gameCustomize.ResourcesFoundQuantityMultiplier);
            analyticsParams.Add("difficulty_hordes", _gameCustomize.HordeSizeMultiplier);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("EVENT_STARTED", analyticsParams, false);
        }

        private void SendOnEventEnded(string eventId)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("gameplayEventID", eventId);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("EVENT_ENDED", analyticsParams, false);
        }

        /// <summary>
        /// Reports the first line of the dialogue manager's current dialogue. The transmission map
        /// is searched with the transmissionId argument, while transmissionID in the report is
        /// taken from the manager's ActiveDialogueId. An unmatched transmission sends a null event
        /// id.
        /// </summary>
        private void SendOnTransmissionStarted(string transmissionId)
        {
            string eventID = "";
            _matchedEventsTranssmisions.TryGetValue(transmissionId, out eventID);

            DialogueLine firstLine = _dialogueManager.CurrentDialogue.FirstLine;
            float gameplayDay = GetGameplayDay();

            dialogueParams["transmissionID"] = _transmissionManager.ActiveDialogueId;
            dialogueParams["gameplayOptionID"] = firstLine.ID;
            dialogueParams["gameplayDay"] = gameplayDay;
            dialogueParams["gameplayEventID"] = eventID;
            dialogueParams["label"] = firstLine.GetDialogOptionText();

            AnalyticsHandler.Instance.Send("TRANSMISSION_STARTED", dialogueParams, false);
        }

        /// <summary>
        /// Both dialogue senders reuse this dictionary. The tile coordinates are captured once,
        /// here.
        /// </summary>
        private void InitDialogueParams()
        {
            dialogueParams = new Dictionary<string, object>
            {
                { "transmissionID", string.Empty },
                { "gameplayOptionID", string.Empty },
                { "gameplayDay", 0 },
                { "gameplayEventID", string.Empty },
                { "label", string.Empty },
                { "tile15_x", Map.Coordinate.Tx },
                { "tile15_y", Map.Coordinate.Ty }
            };
        }

        /// <summary>
        /// eventId is the analytics event name. The game event id is looked up in the mission map
        /// and is null when the mission was never matched.
        /// </summary>
        private void SendMissionEvent(string eventId, string missionId)
        {
            _matchedEventsMissions.TryGetValue(missionId, out string eventID);

            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("gameplayEventID", eventID);
            analyticsParams.Add("missionID", missionId);
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send(eventId, analyticsParams, false);
        }

        private void OnResearchCompleted(Research research)
        {
            analyticsParams.Clear();
            analyticsParams.Add("gameplayDay", GetGameplayDay());
            analyticsParams.Add("researchID", research.GetID().ToString());
            analyticsParams.Add("tile15_x", Map.Coordinate.Tx);
            analyticsParams.Add("tile15_y", Map.Coordinate.Ty);

            AnalyticsHandler.Instance.Send("RESEARCH_COMPLETE", analyticsParams, false);
        }

        private float GetGameplayDay()
        {
            // A single source of the current gameplay day for all senders outside the daily
            // report.
            return TimeController.GetGameplayDay();
        }

        /// <summary>
        /// Each time the one-second countdown expires, the current frame's rate is added as one
        /// sample: a 0.02 s frame adds 50. The timer resets to a full second rather than carrying
        /// over the overshoot, so samples land at least one second apart.
        /// </summary>
        public void Update()
        {
            var deltaTime = Time.deltaTime;
            _elapsedSeconds += deltaTime;
            _secondsTimerToCollectFps -= deltaTime;
            if (_secondsTimerToCollectFps <= 0)
            {
                _fpsSum += (int)(1f / deltaTime);
                InitFpsTimer();
            }
        }

        /// <summary>
        /// Static and instance events are unsubscribed here. The null checks cover a destroy that
        /// happens before Init ran.
        /// </summary>
        private void OnDestroy()
        {
            // These static events do not depend on injected fields, so they are removed without
            // checks. Removing a handler that was never added leaves a C# event unchanged.
            SquadsController.OnNewSquadSpawned -= OnNewSquadSpawned;
            EventsSystemController.OnMissionComplete -= OnMissionComplete;
            EventsSystemController.OnEventAppeared -= OnEventAppeared;
            EventsSystemController.OnEventEnded -= SendOnEventEnded;

            if (_signalBus != null)
            {
                _signalBus.Unsubscribe<StructureStateChangedSignal>(OnStructureStateChanged);
                _signalBus.Unsubscribe<GroupDiedSignal>(OnGroupDied);
            }

            if (_gameOverController != null)
            {
                _gameOverController.OnFail -= OnFail;
            }

            if (_dialogueManager != null)
            {
                _dialogueManager.OnPlayLine -= OnDialougeLinePlay;
                _dialogueManager.OnLinePlayed -= OnDialougeLinePlayed;
            }

            if (_eventsSystemController != null)
            {
                _eventsSystemController.MissionStart -= OnMissionStart;
                _eventsSystemController.ActionRun -= OnActionRun;
            }

            if (_transmissionManager != null)
            {
                _transmissionManager.TransmissionStarted -= OnTransmissionStarted;
            }

            if (_timeController != null)
            {
                _timeController.OnDayChanged -= SendDailyStats;
            }

            if (_deadCharactersController != null)
            {
                _deadCharactersController.CharacterDeath -= OnCharacterDeath;
            }

            if (_groupsController != null)
            {
                _groupsController.GroupAdded -= OnGroupAdded;
            }

            if (_researchController != null)
            {
                _researchController.OnResearchCompleted -= OnResearchCompleted;
            }
        }
    }
}
