// Stand-in for Unity's ScrollRect: holds the normalized scroll position and raises onValueChanged when it changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _normalizedPosition = new Vector2(0f, 1f);

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set
            {
                if (value == _normalizedPosition.y)
                {
                    return;
                }
                _normalizedPosition = new Vector2(_normalizedPosition.x, value);
                // Fires at once, moving no content; Unity moves content and fires in LateUpdate.
                onValueChanged.Invoke(_normalizedPosition);
            }
        }
    }
}
