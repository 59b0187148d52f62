/*
 * Owner of a ResourcesContainer exposed as a read-only property.
 */
using Gameplay.GameResources;

namespace Gameplay.Units
{
    public interface IResourcesHolder
    {
        public ResourcesContainer ResourcesContainer { get; }
    }
}
