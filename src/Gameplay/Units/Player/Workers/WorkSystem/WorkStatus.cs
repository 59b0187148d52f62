/*
 * Result of executing work: no resources, in progress or completed.
 */
namespace Gameplay.Units.Player.Workers.WorkSystem
{
    public enum WorkStatus
    {
        NoResources,
        InProgress,
        Completed
    }
}
