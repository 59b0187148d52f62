/*
 * Works out, from the UI elements under the pointer at drop time, where a dragged resource should
 * go: the receiving container, an effect target, and the resource already shown in the hovered
 * slot. Extract fills all of these in one pass and must run before the Can* properties are read,
 * since each property only combines what Extract set. The source container comes from the drag
 * data, never from the hit list.
 */
using System.Collections.Generic;
using Controllers.Dragging.Strategies;
using Gameplay.GameResources;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;

namespace Controllers.Dragging
{
    public class DragContainersExtractor
    {
        public IDragContainerHandler FirstContainer { get; private set; }
        public IDragContainerHandler SecondContainer { get; private set; }

        public IEffectGainer SecondGainer { get; private set; }

        public ResourceID SecondResource { get; private set; }
        public float SecondQuantity { get; private set; }

        /// <summary>
        /// Placing needs two distinct containers and either a source that drops or a target that
        /// accepts placement; for example, a Swapping source over a Placing target still qualifies.
        /// </summary>
        public bool CanMakePlacing => FirstContainer != null && SecondContainer != null && FirstContainer != SecondContainer 
                                               && (FirstContainer.GetDragStyle() == DragStyle.Dropping || SecondContainer.GetDragStyle() == DragStyle.Placing);

        /// <summary>
        /// Swapping needs both sides to use the Swapping style. Given the placing rule above, no
        /// container pair can meet both conditions.
        /// </summary>
        public bool CanMakeSwap => FirstContainer != null && SecondContainer != null && FirstContainer != SecondContainer
                                              && FirstContainer.GetDragStyle() == DragStyle.Swapping && SecondContainer.GetDragStyle() == DragStyle.Swapping;

        public bool CanApplyEffect => SecondGainer != null;


        public void Extract(DragData dragData, List<RaycastResult> hoveredUiObjects)
        {
            FirstContainer = dragData.DragContainerHandler;
            SecondContainer = ExtractSecondContainer(hoveredUiObjects);
            SecondGainer = ExtractSecondGainer(hoveredUiObjects);
            ExtractSecondResourceIfPossible(hoveredUiObjects);
        }

        /// <summary>
        /// Returns the container of the first hit that yields one: a storage panel hit directly, or
        /// a resource slot inside a living soldier's panel or a storage panel. A slot on a dead or
        /// empty soldier panel is skipped, and the search goes on to later hits.
        /// </summary>
        private IDragContainerHandler ExtractSecondContainer(List<RaycastResult> hoveredUiObjects)
        {
            foreach (var hoveredObject in hoveredUiObjects)
            {
                if (hoveredObject.gameObject.TryGetComponent(out StoragePanel panel))
                {
                    return panel.ResourcesContainer;
                }

                if (hoveredObject.gameObject.TryGetComponent(out ResourcePanel resourcePanel))
                {
                    if (resourcePanel.ResourcePanelsHolder is SoldierPanel soldierPanel)
                    {
                        if (soldierPanel.Character != null && !soldierPanel.Character.IsDead())
                        {
                            return soldierPanel.Character.ItemsContainer;
                        }
                    }
                    if (resourcePanel.ResourcePanelsHolder is StoragePanel storagePanel)
                    {
                        return storagePanel.ResourcesContainer;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A squad member face counts only if its soldier is present and alive. A fuel bar yields
        /// its vehicle's fuel as the target.
        /// </summary>
        private IEffectGainer ExtractSecondGainer(List<RaycastResult> hoveredUiObjects)
        {
            foreach (var hoveredObject in hoveredUiObjects)
            {
                if (hoveredObject.gameObject.TryGetComponent(out SquadMemberFace panel) && panel.SoldierPanel.Character != null
                                                                                       && !panel.SoldierPanel.Character.IsDead())
                {
                    return panel.SoldierPanel.Character.CharacterDragEffectGainer;
                }

                if (hoveredObject.gameObject.TryGetComponent(out FuelProgressBar fuelProgressBar))
                {
                    return fuelProgressBar.CurrentVehicle.Fuel;
                }
            }
            return null;
        }

        /// <summary>
        /// The loop has no break, so when several hits carry a resource panel with a crate, the
        /// last one sets the values. With none, both keep their defaults on a new instance.
        /// </summary>
        private void ExtractSecondResourceIfPossible(List<RaycastResult> hoveredUiObjects)
        {
            foreach (var hoveredObject in hoveredUiObjects)
            {
                if (hoveredObject.gameObject.TryGetComponent(out ResourcePanel resourcePanel) && resourcePanel.ResourceCrate != null)
                {
                    SecondResource = resourcePanel.ResourceCrate.ResourceID;
                    SecondQuantity = resourcePanel.Quantity;
                }
            }
        }

    }
}
