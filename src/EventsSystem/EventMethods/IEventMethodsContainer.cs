/*
 * Exposes an EventMethodsCache to code holding an implementing object.
 */
namespace EventsSystem.EventMethods
{
    public interface IEventMethodsContainer
    {
        public EventMethodsCache EventMethodsCache { get; }
    }
}
