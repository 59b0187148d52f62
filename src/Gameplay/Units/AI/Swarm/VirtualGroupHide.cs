/*
 * Holds a virtual group underground for as long as this action runs, setting its pointer
 * underground on start and lifting it on end.
 */
using Gameplay.Units.AI.Tasks;
using JetBrains.Annotations;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/VirtualGroup")]
    public class VirtualGroupHide : BehaviourAction<Virtual.VirtualGroup>
    {
        public override void OnStart()
        {
            base.OnStart();
            Behaviour.Pointer.SetUndergroundState(true);
        }

        public override TaskStatus OnUpdate()
        {
            // Stays Running indefinitely, so it ends only when the tree interrupts it.
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            Behaviour.Pointer.SetUndergroundState(false);
        }
    }
}
