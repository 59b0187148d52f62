/*
 * Base toggle row for the extra-settings list. Load stores the entry data, sets the toggle to the
 * entry's default and shows the translated label. The label is translated again on each language
 * change. Load is virtual so derived rows can extend it.
 */
using Zenject;
using UnityEngine;
using Language;
using TMPro;
using UnityEngine.UI;

namespace GameCustomization
{
    public class MoreSettingsItem : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI label;
        [SerializeField] protected Toggle toggle;

        protected MoreSettings.SettingData _data;
        
        public virtual void Load(MoreSettings.SettingData data)
        {
            _data = data;
            toggle.isOn = data.defaultEnabled;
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
            // Reads its key from _data, so this gives a proper label only after Load has stored
            // the entry.
            label.text = LEManager.Get(_data.labelTranslationText);
        }
    }
}
