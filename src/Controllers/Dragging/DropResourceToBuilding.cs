/*
 * Drops a dragged resource into a building. The resource's squad gets a move order to the
 * building, and when the base DropStrategy calls HandleDrop, the crate is moved into the
 * building's container through the applier's MakeReplacing.
 */
using Controllers.Dragging.Strategies;
using Gameplay.Buildings;
using Gameplay.Units.Orders;

namespace Controllers.Dragging
{
    public class DropResourceToBuilding : DropStrategy
    {
        private readonly Building _buildingUnderCursor;
        private readonly DragData _dragData;
        private readonly DragStrategyApplier _dragStrategyApplier;

        public DropResourceToBuilding(DragData dragData, Building buildingUnderCursor, DragStrategyApplier dragStrategyApplier)
        {
            _buildingUnderCursor = buildingUnderCursor;
            _dragData = dragData;
            Group = dragData.GetSquad();
            _dragStrategyApplier = dragStrategyApplier;
        }

        protected override Order CreateMoveOrder()
        {
            return new MoveToBuildingOrder(_buildingUnderCursor, true);
        }

        protected override void HandleDrop(Order order)
        {
            base.HandleDrop(order);
            var resourceCrate = _dragData.ResourceCrate;
            if (resourceCrate == null)
                return;
            // A resource from a soldier's panel leaves that soldier's items container; any other
            // source uses the squad's shared container. Group therefore has to come back non-null
            // from GetSquad.
            IDragContainerHandler firstContainer = _dragData.IsResourceFromMemberPanel == false ? Group.ResourcesContainer : _dragData.SourceMember.ItemsContainer;
            IDragContainerHandler secondContainer = _buildingUnderCursor.ResourcesContainer;
            _dragStrategyApplier.MakeReplacing(firstContainer, secondContainer, resourceCrate.ResourceID, resourceCrate.Quantity);
        }
    }
}
