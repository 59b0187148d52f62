// Stand-in for TextMeshPro's TMP_InputField: holds its text and raises its change, select and end-of-edit events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();

        public string text
        {
            get { return _text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        public void ActivateInputField()
        {
            Select();
        }

        public void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(_text);
        }

        /// <summary>
        /// TMP_InputField also raises onDeselect when focus leaves; this stub has no such event.
        /// </summary>
        public void OnDeselect(BaseEventData eventData)
        {
            onEndEdit.Invoke(_text);
        }

        private void SetText(string input, bool sendCallback)
        {
            input ??= string.Empty;
            if (input == _text)
            {
                return;
            }
            _text = input;
            if (sendCallback)
            {
                onValueChanged.Invoke(_text);
            }
        }
    }
}
