/*
 * Drives a swarm toward the target of its first virtual group, re-aiming movement at the target's
 * current position on every tick.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/Swarm")]
    public class SwarmMoveToTarget : BehaviourAction<Swarms.Swarm>
    {
        public override TaskStatus OnUpdate()
        {
            ITargetable targetable = Behaviour.VirtualGroups[0].TargetHandler.Target;
            // With no target held the chase fails at once and movement is not touched.
            if (targetable.IsNull())
            {
                return TaskStatus.Failure;
            }
            
            Behaviour.Movement.SetTarget(targetable.Position);
            Behaviour.Movement.Move();
            
            return TaskStatus.Running;
        }
    }
}
