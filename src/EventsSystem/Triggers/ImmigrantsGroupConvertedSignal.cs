/*
 * Signal raised when an immigrants group is converted, exposing that group as the object the
 * marker relates to.
 */
using Gameplay.Units;

namespace EventsSystem.Triggers
{
    public class ImmigrantsGroupConvertedSignal : EventTriggerSignal
    {
        public readonly Group Group;

        public override TriggerType TriggerType => TriggerType.ImmigrantsConverted;
        public override object ObjectRelatedToMarker => Group;

        public ImmigrantsGroupConvertedSignal(Group group)
        {
            Group = group;
        }
    }
}
