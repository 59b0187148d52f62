/*
 * Builds the extra-settings list on Start. It clears the content container, then instantiates each
 * SettingData's own prefab and passes it that data, so each entry can use a different
 * MoreSettingsItem type. Each config entry holds an AdditionalSetting ID, a label translation key,
 * a default toggle state and a prefab.
 */
using System;
using Utilities.Extensions;
using Zenject;

namespace GameCustomization
{
    public class MoreSettings : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] private UnityEngine.Transform content;
        [UnityEngine.SerializeField] private MoreSettingsItem togglePrefab;
        [Inject] private GameCustomizeConfig _config;

        public enum AdditionalSetting { TutorialEvents, StoryEvents }

        private void Start()
        {
            Load();
        }

        private void Load()
        {
            content.DestroyChildren();

            foreach (var setting in _config.moreSettings.settings)
            {
                var settingItem = Instantiate(setting.prefab, content);
                settingItem.Load(setting);
            }
        }
        
        [Serializable]
        public struct MoreSettingsConfig
        {
            public SettingData[] settings;
        }

        [Serializable]
        public struct SettingData
        {
            public AdditionalSetting id;
            public string labelTranslationText;
            public bool defaultEnabled;
            public MoreSettingsItem prefab;
        }
    }
}
