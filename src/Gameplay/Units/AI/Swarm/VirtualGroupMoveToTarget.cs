/*
 * Behavior Designer action that steers a virtual group toward its handler's current target.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;
using Behaviour = Gameplay.Units.Virtual.VirtualGroup; 

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/VirtualGroup")]
    public class VirtualGroupMoveToTarget : BehaviourAction<Behaviour>
    {
        /// <summary>
        /// Fails once there is no target; otherwise it re-sends the target position every tick,
        /// calls Move only outside a swarm, and never reports success.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            ITargetable target = Behaviour.TargetHandler.Target;

            if (MonoBehaviourExtensions.IsNull(target))
                return TaskStatus.Failure;
            
            Behaviour.Movement.SetTarget(target.Position);
           
            if (!Behaviour.IsInSwarm)
                Behaviour.Movement.Move();
            
            return TaskStatus.Running;
        }
    }
}
