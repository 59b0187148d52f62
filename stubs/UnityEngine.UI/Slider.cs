// Stand-in for Unity's Slider: keeps its value between zero and its maximum and raises onValueChanged when it changes, unless set without notifying.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _maxValue = 1f;
        private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback = true)
        {
            // The floor is fixed at 0 here; Unity clamps to minValue and rounds when wholeNumbers
            // is set.
            float newValue = Mathf.Clamp(input, 0f, _maxValue);
            if (newValue == _value)
            {
                return;
            }
            _value = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }
    }
}
