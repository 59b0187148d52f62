/*
 * Storage with a resources container that reports whether anything can be taken and hands out
 * crates.
 */
using Gameplay.GameResources;

namespace Gameplay.Core
{
    public interface IStorage
    {
        public ResourcesContainer ResourcesContainer { get; }

        public bool HasResourceToTake();

        /// <summary>
        /// Try pattern: returns false when no crate is taken.
        /// </summary>
        public bool TryTakeResourceCrate(out ResourceCrate resourceCrate);
    }
}
