/*
 * Attacks a single enemy character by running an AttackCharacterOrder. Each tick it makes sure an
 * order exists for the current target, cancelling and replacing the old one when the target
 * changes, and maps the order state to the task status, executing the order while it is Running.
 * OnEnd cancels any live order.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using Gameplay.Units.Orders;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.AttackBehavior
{
    [TaskCategory("Selrozo/Attack")]
    [UsedImplicitly]
    public class AttackWorker : BehaviourAction<Group>
    {
        private AttackCharacterOrder _attackCharacterOrder;

        public override TaskStatus OnUpdate()
        {
            // Fails when the target is not a character, including when it is null.
            if(!(Behaviour.TargetHandler.Target is Character enemy))
                return TaskStatus.Failure; 
            
            if (_attackCharacterOrder == null || _attackCharacterOrder.Worker != enemy)
            {
                _attackCharacterOrder?.Cancel();
                _attackCharacterOrder = null;                
                _attackCharacterOrder = new AttackCharacterOrder(enemy)
                    {
                        Group = Behaviour
                    };
                _attackCharacterOrder.StartOrder();
            }

            switch (_attackCharacterOrder.GetState())
            {
                case OrderState.Completed:
                    return TaskStatus.Success;
                case OrderState.Failed:
                    return TaskStatus.Failure;
                case OrderState.Running:
                    _attackCharacterOrder.Execute();
                    return TaskStatus.Running;
                default:
                    // Any order state other than the three handled is treated as an error.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnEnd()
        {
            _attackCharacterOrder?.Cancel();
            _attackCharacterOrder = null;
            base.OnEnd();
        }

        public override float GetPriority()
        {
            // Priority and utility favour this task only for character targets, the same case for
            // which AttackTarget scores 0.
            return Behaviour.TargetHandler.Target is Character ? 1 : 0;
        }

        public override float GetUtility()
        {
            return Behaviour.TargetHandler.Target is Character ? 1000 : 0;
        }
    }
}
