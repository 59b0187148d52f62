// Stand-in for Unity's Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (Owner != null && !IsDestroyed && Owner.activeInHierarchy)
                {
                    OnEnabledChanged(value);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && Owner != null && !IsDestroyed && Owner.activeInHierarchy;

        internal virtual void OnEnabledChanged(bool value)
        {
        }
    }
}
