// Stand-in for Unity's Scrollbar: keeps its value within 0..1 and raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float _value;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        public float value
        {
            get { return _value; }
            set
            {
                // Clamps only; Unity also rounds to numberOfSteps steps when that exceeds 1.
                float newValue = Mathf.Clamp01(value);
                if (newValue == _value)
                {
                    return;
                }
                _value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }
}
