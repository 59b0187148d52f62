/*
 * Fills a dropdown with translated month names from the config and writes the chosen month's day
 * of year into GameCustomize. The list is rebuilt on Start when a language is already loaded, and
 * again on each language change. Each rebuild selects the configured default and pushes it into
 * GameCustomize. A player's pick arrives through OnDropdownValueChanged, which reads the months
 * array by dropdown position.
 */
using System;
using Language;
using TMPro;
using UnityEngine;
using Zenject;

namespace GameCustomization
{
    public class StartMonthSettings : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown dropdown;
        [SerializeField] private TextMeshProUGUI label;

        [Inject] private GameCustomizeConfig _config;
        [Inject] private GameCustomize _customize;
        
        [Serializable]
        public struct StartMonthConfig
        {
            public int defaultMonthSettingIndex;
            public MonthSetting[] months;
            public string startingMonthLabelTranslationText;
            
            /// <summary>
            /// Indexes months directly, so defaultMonthSettingIndex must lie within the array;
            /// GameCustomize.Initialize also calls this.
            /// </summary>
            public MonthSetting GetDefault() => months[defaultMonthSettingIndex];
        }

        [Serializable]
        public struct MonthSetting
        {
            public string monthName;
            public int dayOfYear;
        }
        private void Start()
        {
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
            LEManager.OnLanguageChanged += OnLanguageChanged;

            if (LEManager.Instance.CurrentLaungageLoad)
            {
                OnLanguageChanged();
            }
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            label.text = LEManager.Get(_config.startMonthSettings.startingMonthLabelTranslationText);
            Load();
        }

        private void Load()
        {
            dropdown.ClearOptions();
            foreach (var month in _config.startMonthSettings.months)
            {
                // monthName is a translation key, not display text.
                dropdown.options.Add(new TMP_Dropdown.OptionData(LEManager.Get(month.monthName)));
            }

            // ClearOptions has already set the index to zero without notice, so the caption is
            // refreshed and the default month written into GameCustomize here, whatever the index
            // was before.
            dropdown.SetValueWithoutNotify(_config.startMonthSettings.defaultMonthSettingIndex);
            dropdown.RefreshShownValue();
            OnDropdownValueChanged(dropdown.value);
        }

        private void OnDropdownValueChanged(int index)
        {
            // Options are added in config order, so a dropdown position is also a months index:
            // position 2 stores months[2].dayOfYear.
            _customize.LoadStartMonthSettings(_config.startMonthSettings.months[index].dayOfYear);
        }
    }
}
