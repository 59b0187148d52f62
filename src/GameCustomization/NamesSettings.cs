/*
 * Edits the major and zone names. Each input field writes into GameCustomize on every change. The
 * labels and the default major name come from translation keys. The zone field is filled from the
 * stored zone name on Start, or from a translated template when the customization screen is shown
 * for a city.
 */
using System;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Utilities.Extensions;
using Zenject;

namespace GameCustomization
{
    public class NamesSettings : MonoBehaviour
    {
        [SerializeField] private TMP_InputField majorInputField;
        [SerializeField] private TMP_InputField zoneInputField;
        [SerializeField] private TextMeshProUGUI majorLabel;
        [SerializeField] private TextMeshProUGUI zoneLabel;
        [SerializeField] private GameCustomizeController customizeController;
        
        [Inject] private GameCustomize _customize;
        [Inject] private GameCustomizeConfig _config;
        
        [Serializable]
        public struct NamesConfig
        {
            public string defaultMajorTranslationKey;
            public string defaultZoneTranslationKey;
            public string majorLabelTranslationKey;
            public string zoneLabelTranslationKey;
        }

        private void Start()
        {
            // The listeners are added before the fields are filled below, and setting an input
            // field's text fires onValueChanged, so each programmatic fill also updates
            // GameCustomize.
            majorInputField.onValueChanged.AddListener(_customize.LoadCharacterName);
            zoneInputField.onValueChanged.AddListener(_customize.LoadZoneName);
            
            customizeController.OnShow += LoadCityName;
            LEManager.OnLanguageChanged += OnLanguageChanged;
            
            if (LEManager.Instance.CurrentLaungageLoad)
            {
                OnLanguageChanged();
            }

            SetZoneName(_customize.ZoneName);
        }

        private void OnDestroy()
        {
            customizeController.OnShow -= LoadCityName;
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            majorLabel.text = LEManager.Get(_config.namesSettings.majorLabelTranslationKey);
            zoneLabel.text = LEManager.Get(_config.namesSettings.zoneLabelTranslationKey);
            // Every language change overwrites the major field with the translated default,
            // replacing any name typed before.
            majorInputField.text = LEManager.Get(_config.namesSettings.defaultMajorTranslationKey);
        }

        /// <summary>
        /// The translated template has its {city_name} placeholder replaced by the city: a template
        /// "{city_name} Zone" with city "Springfield" gives "Springfield Zone".
        /// </summary>
        public void LoadCityName(string city)
        {
            SetZoneName(LEManager.Get(_config.namesSettings.defaultZoneTranslationKey)
                .Replace("{city_name}", city));
        }

        public void SetZoneName(string name)
        {
            zoneInputField.text = name;
        }
    }
}
