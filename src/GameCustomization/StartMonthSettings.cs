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
            /// Throws if defaultMonthSettingIndex falls outside months. GameCustomize.Initialize
            /// calls this on startup.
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

        /// <summary>
        /// Rebuilds the options on every language change, because month names are translated once
        /// when the options are built.
        /// </summary>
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
                dropdown.options.Add(new TMP_Dropdown.OptionData(LEManager.Get(month.monthName)));
            }

            // Assigning value raises onValueChanged when the index differs from the current one.
            // Because the listener is added first, the default month is then written into
            // GameCustomize.
            dropdown.value = _config.startMonthSettings.defaultMonthSettingIndex;
        }

        /// <summary>
        /// The index matches the months array directly, because options are added in that same
        /// order.
        /// </summary>
        private void OnDropdownValueChanged(int index)
        {
            _customize.LoadStartMonthSettings(_config.startMonthSettings.months[index].dayOfYear);
        }
    }
}
