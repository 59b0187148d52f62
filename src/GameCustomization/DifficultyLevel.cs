/*
 * Owns the three difficulty sliders of the customization screen and derives one overall difficulty
 * level from them. Start wraps each slider in a SliderSettings fed from GameCustomizeConfig and a
 * GameCustomize load callback, then seeds them with the current multipliers. It recalculates on
 * every slider change and whenever the customize panel is shown. Each recalculation stores the
 * level in GameCustomize and updates the translated label. Only a real change of level reaches the
 * emblem material and OnLevelChanged listeners.
 */
using System;
using System.Collections.Generic;
using Language;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using TMPro;
using UI.Tooltips;
using GameCustomization.Emblem;

namespace GameCustomization
{
    public class DifficultyLevel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI        label;
        [SerializeField] private GameCustomizeController customizeController;

        [Header("People Slider Settings")]
        [SerializeField] private Slider               peopleSlider;
        [SerializeField] private TextMeshProUGUI      peopleAmountLabel;
        [SerializeField] private TextMeshProUGUI      peopleLabel;

        [Header("Resources Slider Settings")]
        [SerializeField] private Slider               resourcesSlider;
        [SerializeField] private TextMeshProUGUI      resourcesAmountLabel;
        [SerializeField] private TextMeshProUGUI      resourcesLabel;

        [Header("Horde Slider Settings")]
        [SerializeField] private Slider               hordesNumberSlider;
        [SerializeField] private TextMeshProUGUI      hordesNumberAmountLabel;
        [SerializeField] private TextMeshProUGUI      hordesNumberLabel;

        [Inject] private GameCustomizeConfig _config;
        [Inject] private GameCustomize       _customize;
        [Inject] private EmblemMaterial      _emblemMaterial;
        
        private SliderSettings _peopleSettings;
        private SliderSettings _resourcesSettings;
        private SliderSettings _hordesNumberSettings;

        /// <summary>
        /// Raised with the new level as an int, and only when it differs from the last level seen.
        /// </summary>
        public event Action<int> OnLevelChanged;

        void Start()
        {
            _peopleSettings = new(peopleSlider, peopleAmountLabel, peopleLabel, _config.peopleSettings, _customize.LoadPeopleSettings);
            _resourcesSettings = new(resourcesSlider, resourcesAmountLabel, resourcesLabel, _config.resourcesSettings, _customize.LoadResourcesSettings);
            _hordesNumberSettings = new(hordesNumberSlider, hordesNumberAmountLabel, hordesNumberLabel, _config.hordesNumberSettings, _customize.LoadHordeSettings);
            _peopleSettings.OnSliderChanged += Refresh;
            _resourcesSettings.OnSliderChanged += Refresh;
            _hordesNumberSettings.OnSliderChanged += Refresh;
            // Seeds the sliders from the multipliers GameCustomize already holds.
            SetValues(_customize.PeopleCountMultiplier, _customize.ResourcesFoundQuantityMultiplier, _customize.HordeSizeMultiplier);
            customizeController.OnShow += OnShow;
        }

        void OnDestroy()
        {
            // Null-conditional because Start never runs for an object destroyed before it was
            // enabled, which leaves the wrappers null.
            _peopleSettings?.Dispose();
            _resourcesSettings?.Dispose();
            _hordesNumberSettings?.Dispose();
            if (customizeController != null)
            {
                customizeController.OnShow -= OnShow;
            }
        }

        /// <summary>
        /// Called by CurrentGameCustomize.Cancel as well as by Start. The wrapper fields are only
        /// assigned in Start, so a call before that throws a NullReferenceException.
        /// </summary>
        public void SetValues(float people, float resources, float hordes)
        {
            _peopleSettings.SetValue(people);
            _resourcesSettings.SetValue(resources);
            _hordesNumberSettings.SetValue(hordes);
        }

        /// <summary>
        /// The city name is ignored; showing the panel just forces a recalculation so the label
        /// matches the current sliders.
        /// </summary>
        private void OnShow(string cityName)
        {
            Refresh(0);
        }

        /// <summary>
        /// The int argument is ignored because the level is always recomputed from all three
        /// sliders. Example: slider values 1, 2 and 3 give Hard (3). That level is stored and
        /// labelled, and if the previous level was different it also goes to the emblem material
        /// and OnLevelChanged.
        /// </summary>
        private void Refresh(int someSliderValue)
        {
            var level = DifficultyLevelCalculator.Get(_peopleSettings.SliderValue, _resourcesSettings.SliderValue, _hordesNumberSettings.SliderValue);            
            _customize.LoadDifficultyLevel(level);
            // If the config has no entry for this level, Find returns a default LevelData whose
            // translation key is null.
            label.text = LEManager.Get(_config.difficultyLevel.levels.Find(p => p.level == level).labelTranslationKey);
            
            // _currentLevel starts at -1, which matches no enum value, so the first Refresh always
            // notifies.
            if(_currentLevel != (int)level)
            {
                _currentLevel = (int)level;
                _emblemMaterial.SetDifficulty((int)level);
                OnLevelChanged?.Invoke(_currentLevel);
            }
        }

        /// <summary>
        /// Marked Serializable so Unity can serialize the level-to-label list inside the config;
        /// this class reads it through _config.difficultyLevel.
        /// </summary>
        [Serializable]
        public struct DifficultyLevelConfig
        {
            public List<LevelData> levels;
        }

        [Serializable]
        public struct LevelData
        {
            public DifficultyLevelCalculator.DifficultyLevel level;
            public string labelTranslationKey;            
        }

        private int _currentLevel = -1;
    }
}
