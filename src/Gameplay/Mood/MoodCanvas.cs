/*
 * Mood HUD widget. It always shows the current mood level's name and description, plus a hover
 * panel with a fill bar, a worker-efficiency line and one row per configured modifier. Construct
 * builds the level markers and modifier rows once, and subscribes to level changes for the label.
 * The hover panel opens and closes only while the "mood" content state is unlocked. It listens to
 * mood and modifier events only while it is shown, and removes those subscriptions when it hides.
 * Every text change is followed by forced layout rebuilds so the panel resizes in the same frame.
 */
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using Language;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Gameplay.Mood
{
    public class MoodCanvas : HiddenUIObject, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private MoodModifierView _moodModifierViewPrefab;
        
        [SerializeField] private RectTransform _moodPanelParent;
        [SerializeField] private RectTransform _barSectionParent;
        [SerializeField] private RectTransform _moodModifiersParent;
        [SerializeField] private RectTransform _moodEffectsParent;
        [SerializeField] private Image _moodLabelBackground;
        [SerializeField] private TextMeshProUGUI _modifiersHeader;
        [SerializeField] private TextMeshProUGUI _effectsHeader;

        [SerializeField] private TextMeshProUGUI _moodText;
        [SerializeField] private TextMeshProUGUI _moodDescriptionText;
        [SerializeField] private RectTransform _levelBarPrefab;
        [SerializeField] private RectTransform _moodBarBackground;
        [SerializeField] private Image _moodBarImage;
        [SerializeField] private GameObject _workersEfficiencyModifierParent;
        [SerializeField] private TextMeshProUGUI _workersEfficiencyModifierLabel;
        
        private const string ContentStateId = "mood";
        
        private const string ModifiersHeaderTranslationKey = "Code.mood.modifiersHeader";
        private const string EffectsHeaderTranslationKey = "Code.mood.effectsHeader";
        private const string workersEfficiencyTranslationKey = "Code.mood.effects.workersEfficiency";
        
        private MoodController _moodController;
        
        private MoodConfig _moodConfig;
        /// <summary>
        /// Translated once in Construct and used as the prefix of the efficiency label.
        /// </summary>
        private string workersEfficiencyLabel;
        private List<MoodModifierView> _moodModifiersViews;
        
        [Inject]
        public void Construct(MoodController moodController)
        {
            _moodController = moodController;
            _moodConfig = Configs.GetConfig<MoodConfig>();
            _moodText.gameObject.SetActive(true);
            
            _moodController.OnMoodLevelChanged += UpdateMoodLevel;
            
            TranslateText();
        
            // One marker for each level boundary except the last, since the last level's maximum
            // is the end of the bar. x maps the boundary from -width/2 to +width/2. For example,
            // width 200, maxMood 100 and a boundary of 25 gives -100 + 50 = -50.
            for (int i = 0; i < _moodConfig.moodLevels.Length - 1; i++)
            {
                var levelBar = Instantiate(_levelBarPrefab,_moodBarBackground);
                var x = -_moodBarBackground.sizeDelta.x/2f 
                        + _moodConfig.moodLevels[i].moodLevelMaxMood/_moodConfig.maxMood * _moodBarBackground.sizeDelta.x;

                levelBar.SetLocalPositionX(x);
                levelBar.SetLocalPositionY(0);
                
            }
            
            // One view per configured modifier id. All views read the controller's live modifier
            // list and filter it by their own id.
            _moodModifiersViews = new List<MoodModifierView>();

            var modifierIds = _moodConfig.moodModifiers.GetModifiersIds();

            for (int i = 0; i < modifierIds.Length; i++)
            {
                var moodModifierView = Instantiate(_moodModifierViewPrefab, _moodModifiersParent);
                
                moodModifierView.Initialize(_moodController.MoodModifiers, modifierIds[i]);
                
                _moodModifiersViews.Add(moodModifierView);
            }
        }

        /// <summary>
        /// Fills the level label at start, since OnMoodLevelChanged fires only when the level
        /// changes.
        /// </summary>
        private void Start()
        {
            UpdateMoodLevel();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
                return;
            
            ShowMoodPanel();
            
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
                return;
            
            HideMoodPanel();
            
        }

        private void UpdateMoodLevel()
        {
            _moodText.text = _moodController.GetCurrentMoodLevelName();
            _moodDescriptionText.text = _moodController.GetCurrentMoodLevelDescription();
            
            // The inner section is rebuilt before the outer panel so the panel measures the new
            // section size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_barSectionParent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_moodPanelParent);
        }
        
        /// <summary>
        /// Fill is CurrentMood / maxMood. An efficiency multiplier of 1 hides the line. Otherwise
        /// 1.15 shows "+15%", and 0.9 shows -10 with no added plus sign.
        /// </summary>
        private void UpdateMood()
        {
            _moodBarImage.fillAmount = MoodController.CurrentMood/_moodConfig.maxMood;
            if (_moodController.GetCurrentWorkersEfficiencyModifier() == 1f)
            {
                _workersEfficiencyModifierParent.gameObject.SetActive(false);
            }
            else
            {
                _workersEfficiencyModifierParent.gameObject.SetActive(true);
                var modifier = 100f * (_moodController.GetCurrentWorkersEfficiencyModifier() - 1f);
                var valueString = modifier > 0 ? $"+{NumbersContainer.GetFloatAsString(modifier)}" : NumbersContainer.GetFloatAsString(modifier);
                _workersEfficiencyModifierLabel.text = $"{workersEfficiencyLabel} {valueString}%";
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(_moodEffectsParent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_moodPanelParent);
        }

        private void UpdateMoodModifiers()
        {
            foreach (var moodModifierView in _moodModifiersViews)
            {
                moodModifierView.UpdateModifierView();
            }
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(_moodModifiersParent);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_moodPanelParent);
        }

        /// <summary>
        /// Subscribes before refreshing, so changes after the panel opens keep it current.
        /// </summary>
        private void ShowMoodPanel()
        {
            _moodPanelParent.gameObject.SetActive(true);
            _moodLabelBackground.enabled = true;

            _moodController.OnMoodChanged += UpdateMood;
            _moodController.OnAddedRemovedModifier += UpdateMoodModifiers;
            
            UpdateMood();
            UpdateMoodModifiers();
        }

        /// <summary>
        /// Each view removes its per-modifier handlers before the panel closes.
        /// </summary>
        private void HideMoodPanel()
        {
            foreach (var moodModifierView in _moodModifiersViews)
            {
                moodModifierView.ClearView();
            }
            
            _moodPanelParent.gameObject.SetActive(false);
            _moodLabelBackground.enabled = false;
            
            _moodController.OnMoodChanged -= UpdateMood;
            _moodController.OnAddedRemovedModifier -= UpdateMoodModifiers;
        }

        private void TranslateText()
        {
            _modifiersHeader.text = LEManager.Get(ModifiersHeaderTranslationKey);
            _effectsHeader.text = LEManager.Get(EffectsHeaderTranslationKey);
            workersEfficiencyLabel = LEManager.Get(workersEfficiencyTranslationKey);
        }
    }
}
