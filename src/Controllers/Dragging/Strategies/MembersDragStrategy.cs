/*
 * Moves characters between groups when members are dragged: one character is placed into another
 * group, or two are swapped across groups or within one. Vehicle seating follows the group, so a
 * moved character leaves the old group's vehicle and enters the new group's vehicle as a
 * non-driver. After a placement both groups are re-evaluated, so an emptied group turns inactive
 * with blocked orders and a filled one becomes active with unblocked orders.
 */
using Gameplay.Units;
using Gameplay.Units.Characters;

namespace Controllers.Dragging.Strategies
{
    public class MembersDragStrategy
    {
        /// <summary>
        /// No-op when the character is already in the target group. ignoreEmpty lets the source
        /// group become empty during removal, and the empty handling for both groups runs at the
        /// end; index is the slot passed to AssignGroup in the target group.
        /// </summary>
        public void PlaceMember(Character firstCharacter, Group secondGroup, int index)
        {
            Group firstGroup = firstCharacter.Group;
            if (firstGroup == secondGroup)
                return;
            
            firstGroup.RemoveCharacter(firstCharacter, ignoreEmpty: true);
            
            if (firstGroup.VehicleHandler.HaveVehicle())
            {
                firstCharacter.VehicleModule.ExitVehicle();
            }
            
            firstCharacter.AssignGroup(secondGroup, silent: true, index);

            if (secondGroup.VehicleHandler.HaveVehicle())
            {
                firstCharacter.VehicleModule.EnterVehicle(secondGroup.VehicleHandler.Vehicle);
                firstCharacter.VehicleModule.SetIsDriver(false);
            }
            
            HandleIfEmpty(firstGroup);
            HandleIfEmpty(secondGroup);
        }

        /// <summary>
        /// Across groups both characters leave their vehicles, are removed, and each joins the
        /// other's group at the other's start index before entering that group's vehicle as a
        /// passenger. Group sizes are unchanged, so no empty-state handling runs; within one group
        /// the pair is swapped and the indices are unused.
        /// </summary>
        public void SwapMembers(Character firstCharacter, Character secondCharacter, 
            int firstMemberStartIndex, int secondMemberStartIndex)
        {
            Group firstGroup = firstCharacter.Group;
            Group secondGroup = secondCharacter.Group;
            
            if (firstGroup != secondGroup)
            {
                if (firstGroup.VehicleHandler.HaveVehicle())  
                {
                    firstCharacter.VehicleModule.ExitVehicle();
                }

                if (secondGroup.VehicleHandler.HaveVehicle())
                {
                    secondCharacter.VehicleModule.ExitVehicle();
                }
                
                firstGroup.RemoveCharacter(firstCharacter, ignoreEmpty: true);
                secondGroup.RemoveCharacter(secondCharacter, ignoreEmpty: true);

                firstCharacter.AssignGroup(secondGroup, silent: true, secondMemberStartIndex);
                secondCharacter.AssignGroup(firstGroup, silent: true, firstMemberStartIndex);

                if (firstGroup.VehicleHandler.HaveVehicle())
                {
                    secondCharacter.VehicleModule.EnterVehicle(firstGroup.VehicleHandler.Vehicle);
                    secondCharacter.VehicleModule.SetIsDriver(false);
                }

                if (secondGroup.VehicleHandler.HaveVehicle())
                {
                    firstCharacter.VehicleModule.EnterVehicle(secondGroup.VehicleHandler.Vehicle);
                    firstCharacter.VehicleModule.SetIsDriver(false);
                }
            }
            else
            {
                firstGroup.SwapTwoMembers(firstCharacter, secondCharacter);
            }
        }
        
        /// <summary>
        /// An empty group switches to an exchange-inactive state and blocks orders; a non-empty one
        /// is made active and unblocked, which also revives a group emptied earlier.
        /// </summary>
        private void HandleIfEmpty(Group group)
        {
            if (group.IsEmpty())
            {
                group.SetExchangeInactiveState();
                group.OrdersHandlers.Block();
            }
            else
            {
                group.SetActiveState();
                group.OrdersHandlers.Unblock();
            }
        }
    }
}
