// Stand-in for Unity's ToggleGroup: keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        /// <summary>
        /// Unity throws an ArgumentException for a toggle that is not in the group; this stub has
        /// no such check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var other in _toggles.ToArray())
            {
                if (other == toggle || !other.isOn)
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Exists(t => t.isOn);
        }

        public Toggle GetFirstActiveToggle()
        {
            return _toggles.Find(t => t.isOn);
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            return _toggles.Exists(t => t != toggle && t.isOn);
        }
    }
}
