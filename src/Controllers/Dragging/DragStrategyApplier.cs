/*
 * Decides what a finished drag does and carries it out. UseDragStrategy reads the building and
 * world point under the cursor, then routes by what was hit and what was dragged. With nothing
 * hovered, resources go into the world; a hovered resource target leads to placing, swapping or an
 * effect; and a hovered member target leads to a swap or a group placement. The four dictionaries
 * are handed to every placing and swapping strategy this applier builds, and MakeReplacing lets a
 * drop strategy reuse them after its squad arrives.
 */
using System.Collections.Generic;
using Controllers.Dragging.Strategies;
using Gameplay.Buildings;
using Gameplay.GameResources;
using GameInput;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Controllers.Dragging
{
    public class DragStrategyApplier
    {
        private Building _buildingUnderCursor;
        private Vector3 _pointUnderCursor;

        public void UseDragStrategy(DragData dragData, List<RaycastResult> hoveredUiObjects)
        {
            var cursor = CursorsManager.CurrentCursor;
            // Both cursor targets are read before routing, so the unhovered path can use them. The
            // world point is taken even when a building is found.
            _buildingUnderCursor = cursor.GetClickableTypeUnderPoint<Building>();
            _pointUnderCursor = Cameras.GameCamera.Active.GetMousePositionInWorldSpace();
            if (IsHoveredSomething(hoveredUiObjects) == false)
            {
                UseUnhoveredStrategy(dragData);
                return;
            }
            // Resources are checked before members, so a drag carrying both is handled as a
            // resource.
            if (dragData.DraggedResource != ResourceID.None)
            {
                UseResourceStrategy(dragData, hoveredUiObjects);
                return;
            }
            if (dragData.DraggedMember != null)
            {
                UseMemberStrategy(dragData, hoveredUiObjects);
            }
        }

        private void UseUnhoveredStrategy(DragData dragData)
        {
            // A member released over no UI is dropped with no effect.
            if (dragData.DraggedMember != null)
            {
                return;
            }
            // A building under the cursor wins over the ground point. This applier is passed along
            // so the building drop can call MakeReplacing later.
            if (_buildingUnderCursor != null)
            {
                var dropResourceToBuilding = new DropResourceToBuilding(dragData, _buildingUnderCursor, this);
                dropResourceToBuilding.StartOrder();
                return;
            }

            var dropResourceToPoint = new DropResourceToPoint(dragData, _pointUnderCursor);
            dropResourceToPoint.StartOrder();
        }


        private void UseResourceStrategy(DragData dragData, List<RaycastResult> hoveredUiObjects)
        {
            DragContainersExtractor dragContainersExtractor = new DragContainersExtractor();
            dragContainersExtractor.Extract(dragData, hoveredUiObjects);
            // Placing and swapping are tried first by drag style, and an effect only when neither
            // fits. When none of the three holds, the drop does nothing.
            if (dragContainersExtractor.CanMakePlacing)
            {
                var regularDragStrategy = new RegularDragStrategy(dragContainersExtractor.FirstContainer, dragContainersExtractor.SecondContainer, _firstResourceDict,
                    _secondResourceDict, _firstDropDict, _secondDropDict);
                regularDragStrategy.PlaceResource(dragData.ResourceCrate.ResourceID, dragData.ResourceCrate.Quantity);
                return;
            }
            if (dragContainersExtractor.CanMakeSwap)
            {
                var regularDragStrategy = new RegularDragStrategy(dragContainersExtractor.FirstContainer, dragContainersExtractor.SecondContainer, _firstResourceDict,
                    _secondResourceDict, _firstDropDict, _secondDropDict);
                // The resource shown in the hovered slot goes the other way. If no hovered slot
                // held a crate, the extractor's default values are passed.
                regularDragStrategy.SwapResource(dragData.ResourceCrate.ResourceID, dragData.ResourceCrate.Quantity,
                    dragContainersExtractor.SecondResource, dragContainersExtractor.SecondQuantity);
                return;
            }
            if (dragContainersExtractor.CanApplyEffect)
            {
                var regularDragStrategy = new RegularDragStrategy(dragContainersExtractor.FirstContainer, dragContainersExtractor.SecondGainer);
                regularDragStrategy.ApplyEffect(dragData.ResourceCrate.ResourceID, dragData.ResourceCrate.Quantity);
            }
        }

        /// <summary>
        /// Called by DropResourceToBuilding from its HandleDrop, using this applier's shared
        /// dictionaries.
        /// </summary>
        public void MakeReplacing(IDragContainerHandler firstContainer, IDragContainerHandler secondContainer, ResourceID resourceID, float quantity)
        {
            var regularDragStrategy = new RegularDragStrategy(firstContainer, secondContainer, _firstResourceDict, _secondResourceDict, _firstDropDict, _secondDropDict);
            regularDragStrategy.PlaceResource(resourceID, quantity);
        }

        private void UseMemberStrategy(DragData dragData, List<RaycastResult> hoveredUiObjects)
        {
            MembersDragExtractor dragContainersExtractor = new MembersDragExtractor(dragData.DraggedMember, hoveredUiObjects);
            if (dragContainersExtractor.CanMakeSwap)
            {
                var membersDragStrategy = new MembersDragStrategy();
                // A hovered face with a soldier means a swap. An empty slot means placing into
                // that slot's group at its order index.
                if (dragContainersExtractor.CanSwapTwoCharacters)
                {
                    membersDragStrategy.SwapMembers(dragContainersExtractor.FirstMember, dragContainersExtractor.SecondMember,
                        dragContainersExtractor.FirstMemberStartIndex, dragContainersExtractor.SecondMemberStartIndex);
                    return;
                }
                if (dragContainersExtractor.CanPlaceCharacterToGroup)
                {
                    membersDragStrategy.PlaceMember(dragContainersExtractor.FirstMember, dragContainersExtractor.SecondGroup, 
                        dragContainersExtractor.SecondMemberStartIndex);
                    return;
                }
            }
        }

        private bool IsHoveredSomething(List<RaycastResult> hoveredUiObjects)
        {
            // Counts hits instead of checking for emptiness: a single hit is treated as nothing
            // hovered, so only two or more hits route to the UI strategies.
            return hoveredUiObjects.Count > 1;
        }

        /// <summary>
        /// Shared working state for every RegularDragStrategy this applier builds. No shown code
        /// clears them, and they live as long as the applier, which DragController creates anew for
        /// each drag.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _firstResourceDict = new Dictionary<ResourceID, float>();
        private readonly Dictionary<ResourceID, float> _secondResourceDict = new Dictionary<ResourceID, float>();
        private readonly Dictionary<ResourceID, float> _firstDropDict = new Dictionary<ResourceID, float>();
        private readonly Dictionary<ResourceID, float> _secondDropDict = new Dictionary<ResourceID, float>();
    }
}
