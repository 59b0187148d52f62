/*
 * Base for trigger signals: each reports its trigger type and the object a marker relates to.
 */
namespace EventsSystem.Triggers
{
    public abstract class EventTriggerSignal
    {
        public abstract TriggerType TriggerType { get; }
        public abstract object ObjectRelatedToMarker { get; }
    }
}
