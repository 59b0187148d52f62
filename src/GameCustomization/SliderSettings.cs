/*
 * Wraps a UI slider whose positions index a list of multipliers. Load sets the slider maximum to
 * the last index. Each move shows the chosen multiplier, passes it to the optional callback and
 * reports the position through OnSliderChanged. SetValue goes the other way, from a multiplier to
 * its position. The header label is translated on creation and on each language change until
 * Dispose unsubscribes.
 */
using System;
using Language;
using ModestTree;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCustomization
{
    public class SliderSettings : IDisposable
    {
        public const int MaxSliderValue = 4;
        public Action<int> OnSliderChanged;
        
        private readonly Slider _slider;
        private readonly TextMeshProUGUI _amountLabel;
        private readonly TextMeshProUGUI _label;
        private readonly SliderConfig _config;
        private event Action<float> OnValueChanged;
        public int SliderValue => (int) _slider.value;

        [Serializable]
        public struct SliderConfig
        {
            public float[] amountRanges;
            public string labelTranslationKey;
            public int defaultAmount;
        }

        public SliderSettings(Slider slider, TextMeshProUGUI amountLabel, TextMeshProUGUI headerLabel, SliderConfig config, Action<float> onValueChanged = null)
        {
            _slider = slider;
            _amountLabel = amountLabel;
            _label = headerLabel;
            _config = config;
            OnValueChanged = onValueChanged;

            Load();
            LEManager.OnLanguageChanged += OnLanguageChanged;

            if (LEManager.Instance.CurrentLaungageLoad)
            {
                OnLanguageChanged();
            }
        }
        
        public void Dispose()
        {
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            _label.text = LEManager.Get(_config.labelTranslationKey);
        }

        private void Load()
        {
            // With amountRanges {0.5, 1, 1.5, 2}, maxValue becomes 3, so positions 0 to 3 map
            // one-to-one onto the entries.
            _slider.maxValue = _config.amountRanges.Length - 1;
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        public void SetValue(float multiplier)
        {
            // IndexOf uses exact float equality, so the multiplier must match an entry exactly; an
            // unmatched value gives -1, which the slider clamps into its range. A changed value
            // fires onValueChanged, which updates the label and callbacks.
            _slider.value = _config.amountRanges.IndexOf(multiplier);
        }

        private void OnSliderValueChanged(float value)
        {
            // The cast truncates, so a non-whole slider value such as 2.7 reads entry 2.
            _amountLabel.text = NumbersContainer.GetFloatAsString(_config.amountRanges[(int) value]);
            OnValueChanged?.Invoke(_config.amountRanges[(int) value]);
            OnSliderChanged?.Invoke((int) value);
        }
    }
}
