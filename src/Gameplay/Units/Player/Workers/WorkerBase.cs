/*
 * Holds an enterable and a resources holder as readonly fields set once by the constructor.
 */
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;

namespace Gameplay.Units.Player.Workers
{
    public class WorkerBase
    {
        public readonly IEnterable Enterable;
        public readonly IResourcesHolder ResourcesHolder;

        public WorkerBase(IEnterable enterable, IResourcesHolder resourcesHolder)
        {
            Enterable = enterable;
            ResourcesHolder = resourcesHolder;
        }
    }
}
