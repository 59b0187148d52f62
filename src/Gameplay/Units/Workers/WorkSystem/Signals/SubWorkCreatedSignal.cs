/*
 * Signal payload carrying a SubWork that has been created.
 */
namespace Gameplay.Units.Workers.WorkSystem.Signals
{
    public struct SubWorkCreatedSignal
    {
        public SubWork subWork;
    }
}
