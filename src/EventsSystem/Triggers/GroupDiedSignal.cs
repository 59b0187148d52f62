/*
 * Two GroupIsDead signals, one for a scene Group and one for a VirtualGroup; each exposes its dead
 * group as the marker object. The Group signal's event methods test the group's id and fraction
 * and the killer's fraction. They also pass distance checks against searchable objects on to
 * GameConsoleCommandHandler. The virtual signal matches an id against the group's own ID and its
 * helping ids.
 */
using System.Collections.Generic;
using EventsSystem.EventMethods.Attributes;
using Gameplay.ObjectsSearching;
using Gameplay.Units;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Virtual;
using Utilities.Extensions;

namespace EventsSystem.Triggers
{
    public class GroupDiedSignal : EventTriggerSignal
    {
        public readonly Group Group;
        public readonly bool SilentDeath;
        private readonly IGroup _killedBy;
        
        public override TriggerType TriggerType => TriggerType.GroupIsDead;
        public override object ObjectRelatedToMarker => Group;

        public GroupDiedSignal(Group group, bool silentDeath, IGroup killedBy)
        {
            Group = group;
            SilentDeath = silentDeath;
            _killedBy = killedBy;
        }

        [EventMethod("DeadGroupHasId")]
        public bool DeadGroupHasId(string id)
        {
            return Group.HasId(id);
        }
        
        [EventMethod("DeadGroupFractionEquals")]
        public bool DeadGroupFractionEquals(Fraction fraction)
        {
            return Group.Fraction == fraction;
        }

        /// <summary>
        /// True or false comes from GameConsoleCommandHandler, measured from the dead group to the
        /// given objects.
        /// </summary>
        [EventMethod("AreObjectsInDistanceToDeadGroup")]
        public bool AreObjectsInDistanceToDeadGroup(IEnumerable<ISearchableObject> searchableObjects, float distance)
        {
            return Commands.GameConsoleCommandHandler.AreObjectsInDistance(Group, searchableObjects, distance);
        }
        
        [EventMethod("AreObjectsOutOfDistanceToDeadGroup")]
        public bool AreObjectsOutOfDistanceToDeadGroup(IEnumerable<ISearchableObject> searchableObjects, float distance)
        {
            return Commands.GameConsoleCommandHandler.AreObjectsOutOfDistance(Group, searchableObjects, distance);
        }

        [EventMethod("DeadGroupKilledBy")]
        public bool DeadGroupKilledBy(Fraction fraction)
        {
            // With no killer recorded, the check is false for every fraction.
            if (_killedBy.IsNull())
                return false;
            
            return _killedBy.Fraction == fraction;
        }
    }

    public class VirtualGroupDiedSignal : EventTriggerSignal
    {
        public readonly VirtualGroup VirtualGroup;
        
        public override TriggerType TriggerType => TriggerType.GroupIsDead;
        public override object ObjectRelatedToMarker => VirtualGroup;

        public VirtualGroupDiedSignal(VirtualGroup virtualGroup)
        {
            VirtualGroup = virtualGroup;
        }
        
        /// <summary>
        /// Matches the group's own ID first, then each helping id; e.g. ID "a" with helping ids
        /// ["b"] returns true for "b" and false for "c".
        /// </summary>
        [EventMethod("DeadVirtualGroupHasId")]
        public bool DeadGroupHasId(string groupId)
        {
            if (VirtualGroup.ID == groupId)
                return true;
            
            if (VirtualGroup.HelpingIds.Count == 0)
                return false;
            
            foreach (var helpingId in VirtualGroup.HelpingIds)
            {
                if (helpingId == groupId)
                    return true;
            }

            return false;
        }
    }
}
