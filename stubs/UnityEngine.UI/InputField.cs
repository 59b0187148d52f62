// Stand-in for Unity's legacy InputField: holds its end-of-edit event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
