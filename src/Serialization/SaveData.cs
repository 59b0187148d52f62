/*
 * Holds the complete save state of a game session: the simulation time, controller snapshots,
 * camera placement, view-layer states, the transmission log and the list of one-time gameplay
 * actions. Json.NET fills it through its [JsonProperty] members, so private setters are still
 * restored on load. A new game uses the constructor that takes coordinates. That constructor
 * derives the starting clock from the map position and the chosen day of year. At runtime Init has
 * to run before UnsubscribeEvents, because the latter uses the signal bus that Init stores. OnSave
 * copies the live state from another SaveData into this one, so later changes to the source do not
 * leak into the written snapshot.
 */
using System;
using System.Collections.Generic;
using Cameras;
using Data.Building;
using EventsSystem;
using EventsSystem.Objectives;
using Game;
using GameInput;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.MapLayers;
using Gameplay.Military;
using Gameplay.ObjectOnMap;
using Gameplay.Rebuilding;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Spawning;
using GameCustomization;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using Serialization.Data;
using Serialization.Data.Characters;
using UI;
using Unity.Collections;
using UnityEngine;
using Zenject;
using TransmissionLogLogic = UI.TransmissionLogLogic;

namespace Serialization
{
    [Serializable]
    public class SaveData
    {
        [JsonProperty]
        public TimeData TimeData { get; private set; }
        [JsonProperty]
        public IdProvider IdProvider { get; set; }
        
        [JsonProperty]
        public List<ResourceQuantity> Resources { get; set; }
        
        [JsonProperty]
        public EventsSystemSerializedData EventsSystemSerializedData { get; private set; }
        
        [JsonProperty]
        public ContentStateController ContentStateController { get; private set; }
        
        [JsonProperty]
        public BuildingsControllerSerialized BuildingsControllerSerialized { get; set; }

        [JsonProperty]
        public SquadsControllerSerialized SquadsControllerSerialized { get; set; }
        [JsonProperty]
        public WorkControllerSerialized WorkControllerSerialized { get; set; }
        [JsonProperty]
        public GroupsControllerSerialized GroupsControllerSerialized { get; set; }
        
        [JsonProperty]
        public VirtualGroupsSerialized VirtualGroupsSerialized { get; set; }
        
        [JsonProperty]
        public TowersControllerSerialized TowersControllerSerialized { get; set; }
        
        [JsonProperty]
        public GatesControllerSerialized GatesControllerSerialized { get; set; }
        
        [JsonProperty]
        public ResourcesController.ResourcesControllerSerialized ResourcesControllerSerialized { get; set; }
        
        [JsonProperty]
        public FarmlandsControllerSerialized FarmlandsControllerSerialized { get; set; }
        [JsonProperty]
        public WallsControllerSerialized WallsControllerSerialized { get; set; }
        [JsonProperty]
        public GameCustomize GameCustomizeSerialized  { get; set; }
        [JsonProperty]
        public VehiclesControllerSerialized VehiclesControllerSerialized { get; set; }
        [JsonProperty]
        public ResearchControllerSerialized ResearchControllerSerialized { get; set; }
        [JsonProperty]
        public MoodControllerSerialized MoodControllerSerialized { get; set; }

        [JsonProperty]
        public CitizensControllerSerialized CitizensControllerSerialized { get; set; }
        [JsonProperty]
        public WeatherControllerSerialized WeatherControllerSerialized { get; set; }
        [JsonProperty]
        public SwarmSpawnerSerialized SwarmSpawnerSerialized { get; set; }
        [JsonProperty]
        public ExpeditionControllerSerialized ExpeditionControllerSerialized { get; set; }
        [JsonProperty]
        public MilitaryBackupController.SerializedInfo MilitaryBackupControllerSerialized { get; set; }
        [JsonProperty]
        public RegatherableObjectsControllerSerialized RegatherableObjectsControllerSerialized { get; set; }
        
        [JsonProperty]
        public Vector3 CameraPosition { get; private set; }
        
        [JsonProperty]
        public float CameraYRotation { get; private set; }
        
        [JsonProperty]
        public ViewLayerGroupStatus[] ViewLayerGroupStatuses { get; private set; }

        [JsonProperty]
        public Vector2Int TileCoordinates { get; private set; }
        
        [JsonProperty]
        public TransmissionSystem.TransmissionLog TransmissionLog { get; private set; }
        
        [JsonProperty]
        public int ImmigrantsTaken { get; set; }
        [JsonProperty]
        public int DeadInfected { get; set; }
        [JsonProperty]
        public float GatheredResources { get; set; }

        /// <summary>
        /// A public field rather than a property, so Json.NET still serializes it by default. It
        /// holds each action id at most once, because AddDoneAction checks for it first.
        /// </summary>
        public List<string> GameplayActionsDone = new List<string>();
        /// <summary>
        /// Set only by Init and never serialized. UnsubscribeEvents dereferences it, so Init must
        /// have run first.
        /// </summary>
        private SignalBus _signalBus;

        /// <summary>
        /// Builds the state for a fresh game at a map tile. It starts with the configured initial
        /// content states, a new events record, a new transmission log and a copy of the current
        /// view-layer statuses.
        /// </summary>
        public SaveData(Vector2Int tileCoordinates, MapOperator.Runtime.Geography.Coordinates.GeoCoordinate geoCoordinate,
            GameCustomize gameCustomize)
        {
            TileCoordinates = tileCoordinates;
            SetContentStateController(new ContentStateController(Configs.GetConfig<ContentConfig>().InitialContentStates));

            GameConfig gameConfig = Configs.GetConfig<GameConfig>();
            int startDayOfYear = gameCustomize.InitialDayOfYear;
            // The start time is local sunrise for the chosen day at this latitude and longitude,
            // shifted by the configured offset. For example, a 6.2 h sunrise with a +1 offset
            // gives 7.2 game hours, which are then converted to gameplay seconds.
            float gthTime = Controllers.Time.TimeController.GetSunriseHour(startDayOfYear, geoCoordinate.Latitude, 
                geoCoordinate.Longitude) + gameConfig.sunriseHourOffset;
            
            float gameplaySeconds = Controllers.Time.TimeController.ConvertGthToGts(gthTime);
            // The in-game day counter always starts at 1. It is separate from the calendar day of
            // year kept in startDayOfYear.
            int day = 1;
            DateTime dateTime = SunSystem.SolarCalculator.GetDateByDayOfYear(startDayOfYear);
            int month = dateTime.Month;
            // The month and year come from the calendar date of the start day. The year is then
            // moved forward by the configured number of years after the apocalypse.
            int year = dateTime.Year + gameConfig.yearsAfterApocalypse;
            float timeSpeed = 1f;
            
            SetTimeData(gameplaySeconds, startDayOfYear, month, year, day, timeSpeed);
            SetEventsSystemSerializedData(new EventsSystemSerializedData());
            SetTransmissionLog(new TransmissionSystem.TransmissionLog());
            OverrideViewLayers(ViewLayersController.ViewLayersData.ViewLayerGroupsStatuses);
        }

        /// <summary>
        /// Empty constructor for deserialization. All state comes from the JSON, so
        /// EventsSystemSerializedData must be present in the save before Init is called.
        /// </summary>
        public SaveData()
        {
        }

        /// <summary>
        /// Wires runtime listeners after construction or loading. The squad-spawn handler is
        /// attached to a static event, which keeps this instance referenced until UnsubscribeEvents
        /// or the handler itself removes it.
        /// </summary>
        public void Init(SignalBus signalBus)
        {
            _signalBus = signalBus;
            
            EventsSystemSerializedData.Init();
            SquadsController.OnNewSquadSpawned += OnSquadSpawned;
            
            // Every view-layer change published on the bus is merged into the stored statuses
            // through SetLayersData.
            _signalBus.Subscribe<ViewLayerGroupStatus[]>(SetLayersData);
        }

        public void UnsubscribeEvents()
        {
            SquadsController.OnNewSquadSpawned -= OnSquadSpawned;
            // TryUnsubscribe is used here, so calling this when no bus subscription exists does
            // not fail.
            _signalBus.TryUnsubscribe<ViewLayerGroupStatus[]>(SetLayersData);
        }

        /// <summary>
        /// Copies the live state from data into this snapshot. The camera is read from the active
        /// game camera rather than from data, so a camera must be active when this runs.
        /// </summary>
        public void OnSave(SaveData data)
        {
            Transform tr = GameCamera.Active.transform;
            CameraPosition = tr.position;
            CameraYRotation = tr.localEulerAngles.y;

            // After this assignment both objects refer to the same controller. The loop below
            // therefore iterates over data's content states, and OverrideList replaces that shared
            // controller's list with newly constructed ContentState objects.
            SetContentStateController(data.ContentStateController);
            List<ContentState> newContentStates = new List<ContentState>(data.ContentStateController.ContentStatesCount);
            for (int i = 0; i < ContentStateController.ContentStatesCount; i++)
            {
                newContentStates.Add(new ContentState(data.ContentStateController.GetContentByIndex(i)));
            }
            
            ContentStateController.OverrideList(newContentStates);

            OverrideViewLayers(data.ViewLayerGroupStatuses);

            TileCoordinates = data.TileCoordinates;

            // The action ids are copied into a new list, so actions added to data after the save
            // do not appear in this snapshot.
            List<string> actionsDone = new List<string>(data.GameplayActionsDone.Count);
            for (int i = 0; i < data.GameplayActionsDone.Count; i++)
            {
                actionsDone.Add(data.GameplayActionsDone[i]);
            }

            GameplayActionsDone = actionsDone;
            
            // Rebuilds the transmission log entry by entry. Each dialogue line gets a position
            // only when ShouldShowPosition is set and selection only when ShouldSelect is set. The
            // Guid and CountId are carried over, so restored entries keep their identity.
            TransmissionSystem.TransmissionLog transmissionLog = new TransmissionSystem.TransmissionLog()
            {
                LogElements = new List<TransmissionSystem.LogElementData>()
            };
            foreach (TransmissionSystem.LogElementData logElement in data.TransmissionLog.LogElements)
            {
                UI.TransmissionLogLogic.LogDialogueLineData[] dialogueLineData = 
                    new UI.TransmissionLogLogic.LogDialogueLineData[logElement.LogDialogueLines.Length];
                
                for (int i = 0; i < logElement.LogDialogueLines.Length; i++)
                {
                    var dialogueLine = logElement.LogDialogueLines[i];
                    dialogueLineData[i] = new UI.TransmissionLogLogic.LogDialogueLineData();
                    dialogueLineData[i].SetSpeaker(dialogueLine.Speaker);
                    dialogueLineData[i].SetTextToShow(dialogueLine.TextToShow);
                    if (dialogueLine.ShouldShowPosition)
                    {
                        dialogueLineData[i].AddPositionToShow(dialogueLine.PositionToShow);
                    }

                    if (dialogueLine.ShouldSelect)
                    {
                        dialogueLineData[i].AddSelecting();
                    }
                }
                
                TransmissionSystem.LogElementData dataToSave = 
                    new TransmissionSystem.LogElementData(logElement.TimeSpan, logElement.Day, dialogueLineData, logElement.GraphicId)
                    {
                        Guid = logElement.Guid,
                    };
                dataToSave.SetCountId(logElement.CountId);
                
                transmissionLog.LogElements.Add(dataToSave);
            }
            
            SetTransmissionLog(transmissionLog);
        }

        private void SetTransmissionLog(TransmissionSystem.TransmissionLog transmissionLog)
        {
            TransmissionLog = transmissionLog;
        }

        private void SetContentStateController(ContentStateController contentStateController)
        {
            ContentStateController = contentStateController;
        }

        /// <summary>
        /// Records the CreateSquad action only once more than one squad exists. Spawning the first
        /// squad does nothing; spawning the second records the action and detaches this handler, so
        /// it fires at most once per subscription.
        /// </summary>
        private void OnSquadSpawned(Gameplay.Units.Group obj)
        {
            string gameplayAction = ObjectiveType.CreateSquad.ToString();
            if (IsActionDidNotHappen(gameplayAction) && SquadsController.AllSquadCount > 1)
            {
                AddDoneAction(gameplayAction);
                SquadsController.OnNewSquadSpawned -= OnSquadSpawned;
            }
        }

        public bool IsActionDidNotHappen(string gameActionId)
        {
            return !GameplayActionsDone.Contains(gameActionId);
        }

        /// <summary>
        /// Adding an id twice has no effect.
        /// </summary>
        public void AddDoneAction(string actionId)
        {
            if (IsActionDidNotHappen(actionId))
            {
                GameplayActionsDone.Add(actionId);
            }
        }

        public void UpdateTransmissionLog(TransmissionSystem.LogElementData logElement)
        {
            TransmissionLog.AddElement(logElement);
        }
        

        /// <summary>
        /// Merges incoming statuses into the stored ones by Id. Stored groups without a match keep
        /// their status, and incoming groups with no stored counterpart are ignored. For example,
        /// stored [A,B] and incoming [B] updates only B. It does nothing while
        /// ViewLayerSwitch.IgnoreLayerStates is set. If nothing is stored yet, it takes a full copy
        /// of the incoming array instead.
        /// </summary>
        void SetLayersData(ViewLayerGroupStatus[] viewLayerGroupStatuses)
        {
            if (ViewLayerSwitch.IgnoreLayerStates)
            {
                return;
            }
            if (ViewLayerGroupStatuses == null)
            {
                OverrideViewLayers(viewLayerGroupStatuses);
                return;
            }
            for (int i = 0; i < ViewLayerGroupStatuses.Length; i++)
            {
                for (int j = 0; j < viewLayerGroupStatuses.Length; j++)
                {
                    if (ViewLayerGroupStatuses[i].Id == viewLayerGroupStatuses[j].Id)
                    {
                        ViewLayerGroupStatuses[i].status = viewLayerGroupStatuses[j].status;
                        break;
                    }
                }
            }
        }
    
        /// <summary>
        /// Replaces the array with a new one whose elements are constructed from the given
        /// statuses. The argument must not be null, because its Length is read.
        /// </summary>
        public void OverrideViewLayers(ViewLayerGroupStatus[] viewLayerGroupStatuses)
        {
            ViewLayerGroupStatuses = new ViewLayerGroupStatus[viewLayerGroupStatuses.Length];
            for (int i = 0; i < ViewLayerGroupStatuses.Length; i++)
            {
                ViewLayerGroupStatuses[i] = new ViewLayerGroupStatus(viewLayerGroupStatuses[i]);
            }
        }

        public void SetTimeData(float gameplaySeconds, int dayOfYearInGame, int month, int year, int day, float timeSpeed)
        {
            TimeData = new TimeData(gameplaySeconds, dayOfYearInGame, month, year, day, timeSpeed);
        }

        public void SetEventsSystemSerializedData(EventsSystemSerializedData newEventsData)
        {
            EventsSystemSerializedData = newEventsData;
        }
    }
}
