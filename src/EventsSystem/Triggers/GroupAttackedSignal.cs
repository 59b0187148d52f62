/*
 * Signal for a group being attacked. Its data comes from SetData rather than a constructor, so one
 * instance can be refilled, and SetData must run before Fractions is evaluated.
 */
using EventsSystem.EventMethods.Attributes;
using Gameplay.Units;
using Gameplay.Units.Interfaces;

namespace EventsSystem.Triggers
{
    public class GroupAttackedSignal : EventTriggerSignal
    {
        private Group _group;
        private IGroup _attackedBy;

        public override TriggerType TriggerType => TriggerType.GroupAttacked;
        public override object ObjectRelatedToMarker => _group;

        public void SetData(Group group, IGroup attackedBy)
        {
            _group = group;
            _attackedBy = attackedBy;
        }

        /// <summary>
        /// Registered as "FractionsMatch"; true only when the attacked group's fraction and the
        /// attacker's fraction both match.
        /// </summary>
        [EventMethod("FractionsMatch")]
        public bool Fractions(Fraction attackedGroup, Fraction attackedBy)
        {
            return _group.Fraction == attackedGroup && _attackedBy.Fraction == attackedBy;
        }
    }
}
