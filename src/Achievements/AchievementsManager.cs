/*
 * Owns the game's achievement triggers and connects them to a Steam achievements handler and a
 * locally saved AchievementsData. Awake creates both handlers only when SteamManager is
 * initialized; otherwise every handler-backed call does nothing and map generation builds no
 * triggers. Zenject injection stores the controllers that triggers read through the public
 * properties and hooks Map.OnGenerated, which loads AchievementsData first and then builds the
 * triggers, because each trigger's constructor reads that data. Save signals push per-save
 * progress into incomplete triggers before the data is written, CustomUpdate ticks incomplete
 * triggers that implement IUpdatable, and OnDisable disposes the triggers and clears the shared
 * static list.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using Data.Resorces;
using Gameplay;
using Gameplay.Immigrants;
using Gameplay.Signals;
using Gameplay.Units;
using GameCustomization;
using MapEssentials;
using MapOperator.Runtime.Configs;
using Serialization;
using UnityEngine;
using Zenject;

namespace Achievements
{
    public class AchievementsManager : MonoBehaviour, Controllers.IUpdatable
    {
        public const string LogPrefix = "[Achievements] ";

        [SerializeField] private VehiclesGeneratorConfig vehiclesGeneratorConfig;

        private AchievementsDataHandler _dataHandler;
        private IAchievementsHandler _achievementsHandler;

        /// <summary>
        /// Event ids handed to EventAchievementTrigger; the achievement completes the first time
        /// the events system raises the matching id.
        /// </summary>
        private readonly string _antennaEventId = "event_tutorial_broadcast";
        private readonly string _prepperEventId = "event_jackpot";

        public Map Map { get; private set; }
        public SignalBus SignalBus { get; private set; }
        public TimeController TimeController { get; private set; }

        public ImmigrantsController ImmigrantsController { get; private set; }
        public ResourcesDataContainer ResourcesDataContainer { get; private set; }
        public AchievementsData AchievementsData { get; private set; }
        public SugestedMapContainer SugestedMapContainer { get; private set; }
        public StockroomsController StockroomsController { get; private set; }
        public EconomyConfig EconomyConfig { get; private set; }
        public SquadsController SquadsController { get; private set; }
        public BuildingsController BuildingsController { get; private set; }
        public GameCustomize GameCustomize { get; private set; }
        public CitizensController CitizensController { get; private set; }

        public VehiclesGeneratorConfig VehiclesGeneratorConfig => vehiclesGeneratorConfig;

        /// <summary>
        /// Set to true on OnLoadSignal and never reset here; EcoAchievementTrigger reads it to
        /// decide whether per-save progress should be read or written.
        /// </summary>
        public bool IsSaveLoaded { get; private set; }
        /// <summary>
        /// Copied from SaveHandler.LastMapPlayed on every load and save; it is the key under which
        /// OnGameSave stores per-save trigger progress.
        /// </summary>
        public string CurrentSaveId { get; private set; }

        [SerializeField] private bool showLog = true;

        //STATIC DATA
        private static List<BaseAchievementTrigger> _achievementTriggers = new List<BaseAchievementTrigger>();

        /// <summary>
        /// Re-entry guard for SaveAchievementsData, so a nested call made while triggers are saving
        /// does nothing.
        /// </summary>
        private bool _savingProgress;

        private void Awake()
        {
            // Without Steam, _achievementsHandler and _dataHandler stay null, so the
            // null-conditional calls below do nothing and OnMapGenerated returns before creating
            // any trigger.
            if (!SteamManager.Initialized)
            {
                return;
            }

            _achievementsHandler = new SteamAchievementsHandler();
            // The data handler receives the user id string taken from the Steam handler.
            _dataHandler = new AchievementsDataHandler(_achievementsHandler?.UserId);
        }

        [Inject]
        private void Inject(SignalBus signalBus, Map map, TimeController timeController,
            GatherableObjectContainer gatherableObjectContainer,
            ImmigrantsController immigrantsController, ResourcesDataContainer resourcesDataContainer, SugestedMapContainer sugestedMapContainer,
            StockroomsController stockroomsController, EconomyConfig economyConfig, SquadsController squadsController,
            BuildingsController buildingsController, GameCustomize gameCustomize, CitizensController citizensController)
        {
            SignalBus = signalBus;
            TimeController = timeController;
            ImmigrantsController = immigrantsController;
            ResourcesDataContainer = resourcesDataContainer;
            Map = map;
            // Trigger creation hangs on this event; OnDestroy removes the subscription.
            Map.OnGenerated += OnMapGenerated;
            SugestedMapContainer = sugestedMapContainer;
            StockroomsController = stockroomsController;
            EconomyConfig = economyConfig;
            SquadsController = squadsController;
            BuildingsController = buildingsController;
            GameCustomize = gameCustomize;
            CitizensController = citizensController;
        }

        private void Start()
        {
            SignalBus.Subscribe<OnSavedSignal>(OnGameSaved);
            SignalBus.Subscribe<OnLoadSignal>(OnGameLoad);
        }

        private void OnGameSaved(OnSavedSignal signal)
        {
            CurrentSaveId = SaveHandler.LastMapPlayed;
            
            LogPrinter
                .PrintLogEditorOrDevBuild(
                    $"OnGameSaved: {CurrentSaveId} | SaveOverriden: {signal.SaveOverriden}",
                    LogPrefix);
            
            //make sure achiv progresses are same as maped save
            for (int i = 0; i < _achievementTriggers.Count; i++)
            {
                // Only incomplete triggers get OnGameSave. They record their progress under the
                // save id that was just written, and SaveData then writes AchievementsData so
                // stored progress matches that save.
                if (!_achievementTriggers[i].IsCompleted)
                {
                    _achievementTriggers[i].OnGameSave(CurrentSaveId);
                }
            }
            
            SaveData();
        }

        private void SaveData()
        {
            // Stays null until a map has been generated with a handler present, so there is
            // nothing to write before then.
            if (AchievementsData == null)
            {
                return;
            }
            
            _dataHandler?.Save(AchievementsData);
        }

        private void OnGameLoad()
        {
            IsSaveLoaded = true;
            CurrentSaveId = SaveHandler.LastMapPlayed;
        }

        private void OnMapGenerated(Map map)
        {
            // No handler means no loaded data and no triggers, so CustomUpdate and the save paths
            // later find an empty list.
            if (_achievementsHandler == null) return;

            // Must run before CreateAchivementsTriggers, because the base trigger constructor
            // passes AchievementsData to LoadProgress.
            LoadAchievementsData();
            CreateAchivementsTriggers();
            LogAchievementsProgress();
        }

        private void LoadAchievementsData()
        {
            var data = _dataHandler?.Load();

            // With no stored data, progress starts from an empty AchievementsData; otherwise the
            // loaded data is wrapped in a new instance.
            if (data == null)
            {
                AchievementsData = new AchievementsData();
                return;
            }

            AchievementsData = new AchievementsData(data);
        }

        private void SaveAchievementsData()
        {
            if (_savingProgress) return;
            _savingProgress = true;
            // Each incomplete trigger writes its counter, either as a Steam stat or into
            // AchievementsData, before the data itself is saved.
            for (int i = 0; i < _achievementTriggers.Count; i++)
            {
                if (!_achievementTriggers[i].IsCompleted)
                {
                    _achievementTriggers[i].SaveProgress();
                }
            }

            SaveData();
            _savingProgress = false;
        }

        private void CreateAchivementsTriggers()
        {
            // The numbers are the targets; for example, KillInfectedTrigger completes after 1000
            // counted kills. The list is static and cleared only in OnDisable, so triggers created
            // here live until this component is disabled.
            CreateAchievementTrigger(new KillInfectedTrigger(this, "achiv_kill", 1000));
            CreateAchievementTrigger(new KillInfectedCarTrigger(this, "achiv_car", 100));
            CreateAchievementTrigger(new KillInfectedMeleeTrigger(this, "achiv_melee", 100));
            CreateAchievementTrigger(new EventAchievementTrigger(this, "achiv_antenna", _antennaEventId));
            CreateAchievementTrigger(new EventAchievementTrigger(this, "achiv_prepper", _prepperEventId));
            CreateAchievementTrigger(new OneSurvivorAchievementTrigger(this, "achiv_legend", 12));
            CreateAchievementTrigger(new NoFarmAchievementTrigger(this, "achiv_nofarm", 50));
            CreateAchievementTrigger(new SurviveDaysAchievementTrigger(this, "achiv_days", 50));
            CreateAchievementTrigger(new SurviveDaysVeryHardAchievementTrigger(this, "achiv_days_veryHard", 24));
            CreateAchievementTrigger(new EcoAchievementTrigger(this, SignalBus, "achiv_eco", 24));
            CreateAchievementTrigger(new GatherSurvivorsAchievementTrigger(this, "achiv_1000survivors", 200));
            CreateAchievementTrigger(new ImmigrantsAcceptAchievementTrigger(this, "achiv_accept", 10));
            CreateAchievementTrigger(new ImmigrantsDenyAchievementTrigger(this, "achiv_deny", 10));
            CreateAchievementTrigger(new BuildingsConstructedAchievementTrigger(this, "achiv_build"));
            CreateAchievementTrigger(new VehiclesOperatedAchievementTrigger(this, "achiv_veh"));
            CreateAchievementTrigger(new WeaponsOwnedAchievementTrigger(this, "achiv_gears_master"));
            CreateAchievementTrigger(new SurviveRecommendedMapsTrigger(this, "achiv_recomm", 12));
        }

        private void CreateAchievementTrigger(BaseAchievementTrigger ach)
        {
            // Triggers that are already completed at construction are still added. The IsCompleted
            // checks in the update, save and dispose loops skip them.
            _achievementTriggers.Add(ach);
            ach.Completed += OnAchievementCompleted;
        }

        private void OnAchievementCompleted(BaseAchievementTrigger ach)
        {
            // Unsubscribing first ensures each trigger reports completion only once.
            ach.Completed -= OnAchievementCompleted;
            CompleteAchievement(ach);
        }

        private void CompleteAchievement(BaseAchievementTrigger ach)
        {
            // The trigger stays in the list with IsCompleted set, so the loops skip it from now
            // on.
            _achievementsHandler?.SetAchievementCompleted(ach.Id);
            LogPrinter.PrintLogEditorOrDevBuild($"Achievement <b>{ach.Id}</b> completed", LogPrefix);
        }

        public void UnlockAchievement(string achId)
        {
            // Without a handler IsAchievementCompleted is false, but the null-conditional call
            // below then does nothing.
            if (IsAchievementCompleted(achId))
            {
                return;
            }

            _achievementsHandler?.SetAchievementCompleted(achId);
        }

        public void ResetAchievement(string achId)
        {
            if (_achievementsHandler == null)
            {
                LogPrinter.PrintLogWarningEditor("AchievementsManager not initialized", LogPrefix);
                return;
            }

            // Only completed achievements are cleared. The matching trigger keeps IsCompleted true
            // and its subscriptions stay released, so no progress is tracked for the id until
            // triggers are built again.
            if (!IsAchievementCompleted(achId))
            {
                return;
            }

            _achievementsHandler?.ResetAchievement(achId);
        }

        public void LogAchievementProgress(string achId)
        {
            if (_achievementsHandler == null)
            {
                LogPrinter.PrintLogWarningEditor("AchievementsManager not initialized", LogPrefix);
                return;
            }

            string prog;
            if (IsAchievementCompleted(achId))
            {
                prog = "Completed";
            }
            else
            {
                // Expects a trigger with this id in the list; Find returns null otherwise.
                prog = _achievementTriggers
                    .Find(ach => ach.Id == achId)
                    .ProgressToString;
            }

            LogPrinter.PrintLog($"Progress of <b>{achId}</b>: {prog}", LogPrefix);
        }

        public void LogAchievementsProgress()
        {
            if (_achievementsHandler == null)
            {
                LogPrinter.PrintLogWarningEditor("AchievementsManager not initialized", LogPrefix);
                return;
            }

            for (int i = 0; i < _achievementTriggers.Count; i++)
            {
                LogAchievementProgress(_achievementTriggers[i].Id);
            }
        }

        public bool IsAchievementCompleted(string achId)
        {
            // Without a handler, every achievement reads as not completed.
            return _achievementsHandler != null && _achievementsHandler.IsAchievementCompleted(achId);
        }

        public void SetAchievementStat(string statId, int statValue)
        {
            _achievementsHandler?.SetStatInt(statId, statValue);
        }

        public void GetAchievementStat(string statId, out int value)
        {
            // A missing handler yields 0, so triggers start their counters from zero.
            value = _achievementsHandler?.GetStatInt(statId) ?? 0;
        }

        public void SetAchievementStat(string statId, float statValue)
        {
            _achievementsHandler?.SetStatFloat(statId, statValue);
        }

        public void GetAchievementStat(string statId, out float value)
        {
            value = _achievementsHandler?.GetStatFloat(statId) ?? 0;
        }

        public void CustomUpdate()
        {
            // Only incomplete triggers that implement IUpdatable are ticked, such as
            // EcoAchievementTrigger.
            if (_achievementTriggers.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _achievementTriggers.Count; i++)
            {
                if (!_achievementTriggers[i].IsCompleted)
                {
                    if (_achievementTriggers[i] is Controllers.IUpdatable updatable)
                    {
                        updatable.CustomUpdate();
                    }
                }
            }
        }

        public static IEnumerable<string> GetAchievementsIds()
        {
            return AchievementsConsts.AchievementsID.AchievementIDs;
        }

        private void OnApplicationQuit()
        {
            // On quit, counters are flushed only when Steam was available at Awake.
            if (_achievementsHandler == null) return;
            SaveAchievementsData();
        }

        private void OnDisable()
        {
            if (_achievementTriggers.Count == 0) return;

            for (int i = 0; i < _achievementTriggers.Count; i++)
            {
                // Completed triggers already released their subscriptions inside Complete, so only
                // incomplete ones are unsubscribed and disposed. The list is then cleared so a
                // later map generation starts from an empty list.
                if (!_achievementTriggers[i].IsCompleted)
                {
                    _achievementTriggers[i].Completed -= OnAchievementCompleted;
                    _achievementTriggers[i].Dispose();
                }
            }

            _achievementTriggers.Clear();
        }

        private void OnDestroy()
        {
            // TryUnsubscribe is used because the subscriptions may be absent.
            SignalBus.TryUnsubscribe<OnSavedSignal>(OnGameSaved);
            SignalBus.TryUnsubscribe<OnLoadSignal>(OnGameLoad);
            Map.OnGenerated -= OnMapGenerated;
        }
    }
}
