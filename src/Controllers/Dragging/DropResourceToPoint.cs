/*
 * Drops a dragged resource on the ground at a world point. The squad gets a move order there, and
 * when HandleDrop runs, the crate is dropped and taken from its source. Items from a soldier's
 * panel and items from a storage panel take separate paths, and each path first rechecks that the
 * item is still held before dropping it.
 */
using Controllers.Dragging.Strategies;
using Gameplay.Units.Orders;
using UnityEngine;

namespace Controllers.Dragging
{
    public class DropResourceToPoint : DropStrategy
    {

        private readonly DragData _dragData;
        private readonly Vector3 _selectedPoint;

        public DropResourceToPoint(DragData dragData, Vector3 selectedPoint)
        {
            _dragData = dragData;
            _selectedPoint = selectedPoint;
            Group = dragData.GetSquad();
        }

        protected override Order CreateMoveOrder()
        {
            return new MoveOrder(_selectedPoint, true);
        }

        protected override void HandleDrop(Order order)
        {
            base.HandleDrop(order);
            // A drag that came from neither a soldier panel nor a storage panel drops nothing.
            if (_dragData.IsResourceFromMemberPanel)
            {
                HandleDropMemberItem();
                return;
            }

            if (_dragData.IsResourceFromStoragePanel)
            {
                HandleDropSquadItem();
            }
        }

        private void HandleDropMemberItem()
        {
            var resourceCrate = _dragData.ResourceCrate;
            if (resourceCrate == null)
                return;
            // Only weapons and gear are handled here, so any other resource from a soldier's panel
            // is not dropped.
            if (Data.Resorces.ResourcesDataContainer.Instance.IsWeapon(resourceCrate.ResourceID))
            {
                // Skips the drop if the soldier no longer holds this weapon by the time the squad
                // arrives. The same holds for gear below.
                if (_dragData.SourceMember.ItemsContainer.WeaponHandler.Weapon?.ResourceType != resourceCrate.ResourceID)
                    return;
                // Refill stays blocked while the crate is dropped, the soldier's ammo is dropped
                // and the default weapon is assigned, and is released only afterwards.
                Group.BlockItemRefill();
                Group.DropAsResource(resourceCrate);
                _dragData.SourceMember.ItemsContainer.AmmunitionHandler.DropAllAmmo();
                _dragData.SourceMember.ItemsContainer.WeaponHandler.AssignDefaultWeapon(false);
                Group.UnblockItemRefill();
            }
            if (Data.Resorces.ResourcesDataContainer.Instance.IsGear(resourceCrate.ResourceID))
            {
                if (_dragData.SourceMember.ItemsContainer.GearHandler.Gear?.ResourceType != resourceCrate.ResourceID)
                    return;
                Group.BlockItemRefill();
                Group.DropAsResource(resourceCrate);
                _dragData.SourceMember.ItemsContainer.GearHandler.AssignDefaultGear(false);
                Group.UnblockItemRefill();
            }

        }

        private void HandleDropSquadItem()
        {
            var resourceCrate = _dragData.ResourceCrate;
            if (resourceCrate == null)
                return;
            // The crate is dropped only if the source container still has this resource, and the
            // full crate quantity is then removed from it.
            if (_dragData.SourceContainer.HasResource(resourceCrate.ResourceID) == false)
                return;
            Group.DropAsResource(resourceCrate);
            if (_dragData.IsResourceFromStoragePanel)
            {
                _dragData.SourceContainer.RemoveResource(resourceCrate.ResourceID, resourceCrate.Quantity, false);
            }
        }
    }

}
