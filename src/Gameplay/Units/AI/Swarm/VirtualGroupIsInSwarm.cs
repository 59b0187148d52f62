/*
 * Behavior Designer condition that succeeds while the virtual group is in a swarm and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/VirtualGroup")]
    public class VirtualGroupIsInSwarm : BehaviourConditional<VirtualGroup>
    {
        public override TaskStatus OnUpdate()
        {
            if (!Behaviour.IsInSwarm)
                return TaskStatus.Failure;
            
            return TaskStatus.Success;
        }
    }
}
