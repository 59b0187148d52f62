using System.Collections.Generic;
using Gameplay.Units;

namespace Gameplay.Core
{
    /// <summary>
    /// Tracks the groups targeting an object; a group is dropped on its first empty or
    /// target-changed event.
    /// </summary>
    public class TargetableComponent
    {
        public IReadOnlyCollection<Group> TargetedBy => _targetedBy;
        
        private readonly HashSet<Group> _targetedBy = new HashSet<Group>();
        
        public void AddTargetedBy(Group attacker)
        {
            if (IsTargetedBy(attacker))
                return;

            attacker.OnEmpty += RemoveTargetedBy;
            // Any target change unregisters the group, including a change back to this same
            // object.
            attacker.TargetHandler.OnTargetChanged += RemoveTargetedBy;
            _targetedBy.Add(attacker);
        }

        private void RemoveTargetedBy(Gameplay.Units.Interfaces.IGroup attacker) => RemoveTargetedBy((Group)attacker);

        private void RemoveTargetedBy(Group attacker)
        {
            if (IsTargetedBy(attacker) == false)
                return;
            
            attacker.OnEmpty -= RemoveTargetedBy;
            attacker.TargetHandler.OnTargetChanged -= RemoveTargetedBy;
            _targetedBy.Remove(attacker);
        }

        public bool IsTargetedBy(Group group)
        {
            return _targetedBy.Contains(group);
        }

        public bool IsTargeted()
        {
            return _targetedBy.Count > 0;
        }

        /// <summary>
        /// True when at least that many groups target it.
        /// </summary>
        public bool IsTargeted(int numberOfOpponents)
        {
            return _targetedBy.Count >= numberOfOpponents;
        }
    }
}
