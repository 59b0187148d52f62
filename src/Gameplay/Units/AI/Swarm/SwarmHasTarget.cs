/*
 * Swarm condition that succeeds when the swarm's first virtual group has a target and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Swarms;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/Swarm")]
    public class SwarmHasTarget : BehaviourConditional<Swarms.Swarm>
    {
        public override TaskStatus OnUpdate()
        {
            // Only VirtualGroups[0] is read; any other groups in the swarm never affect the
            // result.
            if (!Behaviour.VirtualGroups[0].TargetHandler.HasTarget())
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
