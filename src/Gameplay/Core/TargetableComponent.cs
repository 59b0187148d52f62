/*
 * Tracks the set of groups currently targeting one object. AddTargetedBy records a group once and
 * subscribes to its OnEmpty and OnTargetChanged events. Either event then calls RemoveTargetedBy,
 * which unsubscribes both handlers and drops the group, so set membership and subscriptions always
 * change together.
 */
using System.Collections.Generic;
using Gameplay.Units.Interfaces;

namespace Gameplay.Core
{
    public class TargetableComponent
    {
        public IReadOnlyCollection<IGroup> TargetedBy => _targetedBy;
        
        private readonly HashSet<IGroup> _targetedBy = new HashSet<IGroup>();
        
        public void AddTargetedBy(IGroup attacker)
        {
            // This guard prevents a second subscription, which would need two events to undo.
            if (IsTargetedBy(attacker))
                return;

            attacker.OnEmpty += RemoveTargetedBy;
            attacker.TargetHandler.OnTargetChanged += RemoveTargetedBy;
            _targetedBy.Add(attacker);
        }

        private void RemoveTargetedBy(IGroup attacker)
        {
            if (IsTargetedBy(attacker) == false)
                return;
            
            attacker.OnEmpty -= RemoveTargetedBy;
            attacker.TargetHandler.OnTargetChanged -= RemoveTargetedBy;
            _targetedBy.Remove(attacker);
        }

        public bool IsTargetedBy(IGroup group)
        {
            return _targetedBy.Contains(group);
        }

        public bool IsTargeted()
        {
            return _targetedBy.Count > 0;
        }

        /// <summary>
        /// Counts at or above the threshold pass: with 3 groups, a threshold of 3 gives true and 4
        /// gives false; a threshold of 0 is always true.
        /// </summary>
        public bool IsTargeted(int numberOfOpponents)
        {
            return _targetedBy.Count >= numberOfOpponents;
        }
    }
}
