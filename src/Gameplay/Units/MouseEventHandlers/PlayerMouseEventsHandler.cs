/*
 * Handles mouse input on a player-owned group. Hovering refreshes the group's circle colours and
 * shows the field-of-view visual only while the UI view-layer group is active; leaving hides it
 * again. A secondary release with a squad cursor sends the first selected squad to take the
 * group's vehicle if it has one, and otherwise makes the selected squads follow the group. A
 * double click makes the camera follow the group.
 */
using MapOperator.Runtime.Utils.Extensions;
using GameInput.Interfaces;
using Gameplay.MapLayers;
using Gameplay.Units.Cursors;
using Gameplay.Units.Orders;
using ScriptableObjectScripts.UI;
using UnityEngine;
using GameInput;
using Controllers;

namespace Gameplay.Units.MouseEventHandlers
{
    public class PlayerMouseEventsHandler : GroupMouseEventsHandler
    {
        protected override void OnHovered()
        {
            Group.RefreshCirclesColor();
            Group.FieldOfViewVisualizer.gameObject.SetActive(ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.UIGroup));
        }

        protected override void OnUnhovered()
        {
            Group.RefreshCirclesColor();
            Group.FieldOfViewVisualizer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Overrides without calling base, so secondary releases on player groups never raise
        /// OnClicked.
        /// </summary>
        public override void OnReleasedSecondary<T>(T cursor)
        {
            if (cursor is SquadCursor squadCursor)
            {
                if (Group.VehicleHandler.HaveVehicle())
                {
                    // Only the selected squad at index 0 gets the vehicle order.
                    squadCursor.SquadsController.GetSelectedSquad(0).OrdersHandlers.GiveOrder(new TakeVehicleOrder(Group.VehicleHandler.Vehicle));
                    return;
                }
                squadCursor.SquadsController.FollowWithSelected(Group);
            }
        }

        protected override void OnDoubleClick<T>(T cursor)
        {
            base.OnDoubleClick(cursor);
            
            Group.FollowWithCamera();
        }

        public PlayerMouseEventsHandler(Group group, GameKeysController gameKeysController) : base(group, gameKeysController)
        {
        }
    }
}
