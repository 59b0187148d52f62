/*
 * Condition for a single virtual group that succeeds while its target handler reports a target and
 * fails otherwise, with no indexing into a swarm.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/VirtualGroup")]
    public class VirtualGroupHasTarget : BehaviourConditional<VirtualGroup>
    {
        public override TaskStatus OnUpdate()
        {
            if (!Behaviour.TargetHandler.HasTarget())
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
