/*
 * Computes colony mood as a base value plus the sum of active modifiers, clamped to [0, maxMood],
 * and maps it to a configured mood level. Modifiers come from config drafts by id. Citizen death,
 * starvation and new-citizen hooks add modifiers, and "LivingQuarters" and "FinallyOut" are added
 * at construction. Each game hour of gameplay time (DayLengthInSeconds / 24), CustomUpdate ages
 * every timed modifier and removes expired ones. Every change reruns RecalculateMood, which raises
 * OnMoodChanged and, when the level moves, OnMoodLevelChanged. All of this, including save and
 * load, is gated on the "mood" content state.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using Gameplay.Buildings;
using JutsuGamesConfig.Runtime;
using Language;
using Serialization;
using UnityEngine;
using Zenject;

namespace Gameplay.Mood
{
    public class MoodController : SerializableType, IUpdatable
    {
        private const string ContentStateId = "mood";
        
        /// <summary>
        /// Static, so the canvas reads it through CurrentMood without an instance.
        /// </summary>
        private static float _currentMood;

        private int _currentMoodLevel;

        private MoodConfig _moodConfig;
        private string[] _moodLevelsNames;
        private string[] _moodLevelsDescriptions;

        private List<MoodModifier> _moodModifiers;
        
        private BuildingsController _buildingsController;
        private HouseAssigner _houseAssigner;
        private CitizensController _citizensController;
        private SignalBus _signalBus;

        /// <summary>
        /// Gameplay seconds gathered since the last hourly aging pass. It is saved so a partial
        /// hour survives loading.
        /// </summary>
        private float _elapsedTime;

        public static float CurrentMood => _currentMood;

        public event Action OnMoodLevelChanged;
        public event Action OnMoodChanged;
        public event Action OnAddedRemovedModifier;

        public float ElapsedTime => _elapsedTime; 
        public List<MoodModifier> MoodModifiers => _moodModifiers;

        /// <summary>
        /// Order matters: the level names must exist and the initial level must be set before the
        /// base modifiers are added. Those additions return false if the content is locked.
        /// </summary>
        [Inject]
        private void Construct(BuildingsController buildingsController, HouseAssigner houseAssigner, CitizensController citizensController, SignalBus signalBus)
        {
            _buildingsController = buildingsController;
            _houseAssigner = houseAssigner;
            _citizensController = citizensController;
            _signalBus = signalBus;
            _moodConfig = Configs.GetConfig<MoodConfig>();
            
            _moodLevelsNames = new string[_moodConfig.moodLevels.Length];
            _moodLevelsDescriptions = new string[_moodConfig.moodLevels.Length];
            
            TranslateLevels();
            
            _currentMood = _moodConfig.initialMood;
            RecalculateCurrentMoodLevel();

            _moodModifiers = new List<MoodModifier>();
            AddModifier("LivingQuarters");
            AddModifier("FinallyOut");
            
            _citizensController.OnCitizenRemoved += AddCitizenDiedModifier;
            _citizensController.OnCitizenStarving += AddCitizenStarvingModifier;
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
                return;
            
            MoodControllerSerialized moodControllerSerialized = new();
            moodControllerSerialized.Serialize(this);

            saveSignal.SaveData.MoodControllerSerialized = moodControllerSerialized;
        }

        /// <summary>
        /// The saved mood is written first, but LoadModifiers recalculates it from the loaded
        /// modifiers anyway.
        /// </summary>
        public override void Load()
        {
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
                return;
            
            _moodModifiers.Clear();
            
            _currentMood = SaveHandler.SaveData.MoodControllerSerialized.CurrentMood;
            _elapsedTime = SaveHandler.SaveData.MoodControllerSerialized.ElapsedTime;
            
            LoadModifiers(SaveHandler.SaveData.MoodControllerSerialized.MoodModifiers);
        }

        /// <summary>
        /// While the content is locked, modifiers are disposed and cleared without a recalculation,
        /// so mood keeps its last value.
        /// </summary>
        public void CustomUpdate()
        {
            if (_moodModifiers == null)
                return;

            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
            {
                if (_moodModifiers.Count > 0)
                {
                    for (int i = 0; i < _moodModifiers.Count; i++)
                    {
                        _moodModifiers[i].Dispose();
                    }
                    _moodModifiers.Clear();
                }
                return;
            }
            
            _elapsedTime += TimeController.GameplayDeltaTime;

            // Example: with a 1200 s day, an hour is 50 s. Once 50+ s have gathered, all of it is
            // passed to each modifier, which converts it back to hours.
            if (_elapsedTime >= TimeController.DayLengthInSeconds / 24f)
            {
                // Runs backwards because RemoveModifier deletes from this list.
                for (int i = _moodModifiers.Count - 1; i >= 0; i--)
                {
                    var modifier = _moodModifiers[i];
                    
                    modifier.SubtractTime(_elapsedTime);

                    if (modifier.IsExpired())
                    {
                        RemoveModifier(modifier);
                    }
                }
                
                
                _elapsedTime = 0;
            }
        }

        public string GetCurrentMoodLevelName()
        {
            return _moodLevelsNames[_currentMoodLevel];
        }
        
        public string GetCurrentMoodLevelDescription()
        {
            return _moodLevelsDescriptions[_currentMoodLevel];
        }

        /// <summary>
        /// A neutral 1 while the content is locked, so workers are unaffected.
        /// </summary>
        public float GetCurrentWorkersEfficiencyModifier()
        {
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
                return 1f;
            
            return _moodConfig.moodLevels[_currentMoodLevel].workersEfficiencyChange;
        }
        
        /// <summary>
        /// The SaveData null check lets the constructor add base modifiers before any save data
        /// exists. Returns false when the content is locked or the id has no draft.
        /// </summary>
        public bool AddModifier(string modifier)
        {
            if(SaveHandler.SaveData != null && !SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId) )
                return false;
        
            var modifierDraft = _moodConfig.GetMoodModifierDraft(modifier);

            if (modifierDraft == null)
            {
                return false;
            }

            var newModifier = CreateNewModifier(modifier);
            
            var moodKey = string.IsNullOrEmpty(modifierDraft.DefaultDescriptionTranslationKey) ?
                        "" : LEManager.Get(modifierDraft.DefaultDescriptionTranslationKey);

            // Example: InitialValue -30 with 10 citizens gives -3. With no citizens the divider is
            // 1, so the full value is used.
            var divider = modifierDraft.DivideByCitizensCount && _citizensController.Citizens.Count > 0 ? _citizensController.Citizens.Count : 1; 
            
            newModifier.InitializeModifier(
                modifier,
                modifierDraft.DurationTimeGTH,
                modifierDraft.DurationTimeGTH,
                modifierDraft.InitialValue / divider,
                modifierDraft.InitialValue / divider,
                moodKey);

            // Decay in SubtractTime raises OnModifierChanged, which keeps the total mood current.
            newModifier.OnModifierChanged += RecalculateMood;
            
            _moodModifiers.Add(newModifier);
            
            RecalculateMood();
            OnAddedRemovedModifier?.Invoke();
            
            return true;
        }
        /// <summary>
        /// Removes only the first modifier with this id, even when several stack.
        /// </summary>
        public void RemoveModifier(string modifier)
        {
            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                if (_moodModifiers[i].MoodModifierId == modifier)
                {
                    RemoveModifier(_moodModifiers[i]);
                    return;
                }
            }
        }
        
        private void RemoveModifier(MoodModifier unecessaryModifier)
        {
            unecessaryModifier.OnModifierChanged -= RecalculateMood;
            unecessaryModifier.Dispose();
            
            _moodModifiers.Remove(unecessaryModifier);            
            
            RecalculateMood();
            OnAddedRemovedModifier?.Invoke();
        }

        private void AddCitizenDiedModifier(bool isChild)
        {
            if(isChild)
                AddModifier("ChildDied");
            else
                AddModifier("CitizenDied");
        }
        private void AddCitizenStarvingModifier()
        {
            AddModifier("CitizenStarving");
        }
        public void AddNewCitizenModifier()
        {
            AddModifier("NewCitizen");
        }

        /// <summary>
        /// Only "LivingQuarters" gets a specialised subclass. Every other id uses the plain timed
        /// modifier.
        /// </summary>
        private MoodModifier CreateNewModifier(string modifier)
        {

            switch (modifier)
            {
                case "LivingQuarters":
                    return new LivingQuartersMoodModifier(_buildingsController, _houseAssigner, _moodConfig.GetMoodModifierDraft(modifier), _signalBus);

                default:
                    return new MoodModifier();
            }
        }

        /// <summary>
        /// Restores the saved remaining time and current value rather than the draft's defaults.
        /// Runs one recalculation at the end, not one per modifier.
        /// </summary>
        private void LoadModifiers(List<MoodModifierSerialized> modifiers)
        {
            foreach (var modifierSerialized in modifiers)
            {
                var modifier = CreateNewModifier(modifierSerialized.moodModifierID);
                
                modifier.InitializeModifier(
                    modifierSerialized.moodModifierID,
                    modifierSerialized.DurationTime,
                    modifierSerialized.RemainingTime,
                    modifierSerialized.InitialModifierValue,
                    modifierSerialized.ModifierValue,
                    modifierSerialized.ModifierDescription);

                modifier.OnModifierChanged += RecalculateMood;
                
                _moodModifiers.Add(modifier);
            }
            
            RecalculateMood();
        }
        
        private void TranslateLevels()
        {
            for (int i = 0; i < _moodConfig.moodLevels.Length; i++)
            {
                _moodLevelsNames[i] = LEManager.Get(_moodConfig.moodLevels[i].moodLevelTranslationKey, false);
                _moodLevelsDescriptions[i] = LEManager.Get(_moodConfig.moodLevels[i].moodLevelDescriptionTranslationKey, false);
            }
        }

        /// <summary>
        /// Example: initial 50 with modifiers +10 and -70 gives -10, which is clamped to 0.
        /// </summary>
        private void RecalculateMood()
        {
            _currentMood = _moodConfig.initialMood;

            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                _currentMood += _moodModifiers[i].ModifierValue;
            }
            
            _currentMood = Mathf.Clamp(_currentMood, 0, _moodConfig.maxMood);
            
            RecalculateCurrentMoodLevel();
            
            OnMoodChanged?.Invoke();
        }

        /// <summary>
        /// Picks the first level whose moodLevelMaxMood is at least the mood, so levels must be
        /// ordered by ascending maximum. Maxima 25/50/75/100 with mood 60 gives index 2. If no
        /// level matches, the level is left unchanged.
        /// </summary>
        private void RecalculateCurrentMoodLevel()
        {
            for (int i = 0; i < _moodConfig.moodLevels.Length; i++)
            {
                if (!(_currentMood <= _moodConfig.moodLevels[i].moodLevelMaxMood))
                    continue;
                
                var previousMoodLevel = _currentMoodLevel;
                    
                _currentMoodLevel = i;

                if (previousMoodLevel != _currentMoodLevel)
                    OnMoodLevelChanged?.Invoke();

                return;
            }
        }
    }
}
