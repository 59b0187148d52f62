// Stand-in for TextMeshPro's TMP_Dropdown: holds its options and the chosen index, raising onValueChanged when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        private int _value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        public int value
        {
            get { return _value; }
            set { SetValue(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            SetValue(input, false);
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (var option in optionList)
            {
                _options.Add(new OptionData(option));
            }
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }

        /// <summary>
        /// Does nothing here; TMP_Dropdown redraws its caption text and image from the chosen
        /// option.
        /// </summary>
        public void RefreshShownValue()
        {
        }

        private void SetValue(int input, bool sendCallback)
        {
            int newValue = Mathf.Clamp(input, 0, Math.Max(0, _options.Count - 1));
            if (newValue == _value)
            {
                return;
            }
            _value = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(_value);
            }
        }
    }
}
