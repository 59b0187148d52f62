// Stand-in for Unity's EventSystem: tracks the current system and the selected object; with no renderer, raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Each enable makes this the current system and each disable leaves none, whereas Unity keeps
    /// the earliest enabled system current and falls back to the next one.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private GameObject _currentSelected;

        public static EventSystem current { get; set; }

        protected override void Awake()
        {
            if (current == null)
            {
                current = this;
            }
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == _currentSelected)
            {
                return;
            }
            var eventData = new BaseEventData(this);
            var previous = _currentSelected;
            _currentSelected = selected;
            if (previous != null)
            {
                foreach (var handler in previous.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(eventData);
                }
            }
            if (selected != null)
            {
                foreach (var handler in selected.GetComponents<ISelectHandler>())
                {
                    handler.OnSelect(eventData);
                }
            }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
