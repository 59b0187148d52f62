/*
 * Base class for orders aimed at an IGroup. The order runs while the target exists and is not
 * empty. StartOrder subscribes to the target's OnEmpty, calls out the attack over the radio, sets
 * the group's target and draws the attack line. Cancel undoes all of this. Both Cancel and Dispose
 * unsubscribe, so whichever runs first removes the handler.
 */
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements.Paths;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Orders
{
    public abstract class AttackOrder : Order
    {
        private readonly IGroup _target;
        
        public AttackOrder(IGroup target)
        {
            _target = target;
        }

        public override OrderState GetState()
        {
            // A destroyed target and an empty target both count as completed.
            if (!_target.IsNull() && !_target.IsEmpty())
            {
                return OrderState.Running;
            }

            return OrderState.Completed;
        }

        public override Order StartOrder()
        {
            // Paired with UnsubscribeFromTarget in Cancel and Dispose, so the target does not keep
            // calling back into a finished order.
            _target.OnEmpty += HandleEnemyDeath;
            Group.Radio.SayAttacking();
            Group.TargetHandler.SetTarget(_target, true, Group.TargetSelector.Enable);
            Group.PathDrawer.SetLineType(LineType.Attack);
            Group.LastVisitedBuilding = null;

            if (Group.VehicleHandler.HaveVehicle() && Group.VehicleHandler.Vehicle.Fuel.IsEmpty)
            {
                Group.Radio.SayNoFuel();
            }
            
            return null;
        }

        public override void Cancel()
        {
            Group.PathDrawer.SetLineType(LineType.Normal);
            Group.TargetHandler.SetTarget(null, true, Group.TargetSelector.Enable);
            Group.Movement.StopMoving();
            UnsubscribeFromTarget();
            base.Cancel();
        }

        public override Vector3 GetTargetPosition()
        {
            return _target.Position;
        }

        /// <summary>
        /// Once the target group empties, the order reports its target as obsolete.
        /// </summary>
        private void HandleEnemyDeath(IGroup group)
        {
            InvokeOnTargetObsolete();
        }

        public override void Dispose()
        {
            base.Dispose();
            UnsubscribeFromTarget();
        }

        private void UnsubscribeFromTarget()
        {
            // Skips unsubscribing when the target is already null or destroyed.
            if (!_target.IsNull())
            {
                _target.OnEmpty -= HandleEnemyDeath;
            }
        }
    }
}
