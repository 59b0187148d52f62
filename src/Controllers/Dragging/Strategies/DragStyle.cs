/*
 * Defines how resource drag-and-drop behaves. A DragStyle tells whether a container places, swaps
 * or drops, IDragContainerHandler is the contract for containers that select, check, add, remove
 * and resolve resources during a drag, and IEffectGainer receives effects from dragged resources.
 */
using Gameplay.GameResources;
using System.Collections.Generic;

namespace Controllers.Dragging.Strategies
{
    public enum DragStyle
    {
        Placing, //building, struktury
        Swapping, //storage
        Dropping
    } 

    public interface IEffectGainer
    {
        void GainEffectFrom(ResourceID resourceID, float quantity, IDragContainerHandler from);
    }

    public interface IDragContainerHandler
    {
        DragStyle GetDragStyle();
        void SelectResourcesForDrag(ResourceID resourceId, float quantity, Dictionary<ResourceID, float> dictResourcesToAdd);
        bool CheckIfCanDragWith(Dictionary<ResourceID, float> dictResourcesToAdd);
        void AddResourcesDuringDrag(Dictionary<ResourceID, float> dictResourcesToAdd, Dictionary<ResourceID, float> dictResourcesToResolve);
        void RemoveResourcesDuringDrag(Dictionary<ResourceID, float> dictResourcesToRemove);
        void ResolveRestOfResources(Dictionary<ResourceID, float> dictResourcesToResolve);
    }
}
