/*
 * Work with a resources container that reports construction resources and gives out its resources
 * dispatcher.
 */
using Gameplay.Core;
using Gameplay.GameResources;

namespace Gameplay.Units.Player.Workers.WorkSystem
{
    public interface IWorkWithCost : IWork, IResourcesHolder
    {
        public bool HasAnyResourceForConstruction();
        public ResourcesDispatcher GetResourcesDispatcher();
    }
}
