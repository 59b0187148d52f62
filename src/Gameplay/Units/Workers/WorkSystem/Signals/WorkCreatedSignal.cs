/*
 * Signal payload carrying a WorkBase that has been created.
 */
using Gameplay.Units.Player.Workers.WorkSystem;

namespace Gameplay.Units.Workers.WorkSystem.Signals
{
    public struct WorkCreatedSignal
    {
        public WorkBase Work;
    }
}
