/*
 * Keeps a swarm underground for as long as this action runs: its pointer is put underground on
 * start and brought back up on end.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/Swarm")]
    public class SwarmHide : BehaviourAction<Swarms.Swarm>
    {
        public override void OnStart()
        {
            base.OnStart();
            Behaviour.Pointer.SetUndergroundState(true);
        }

        public override TaskStatus OnUpdate()
        {
            // Never succeeds or fails by itself, so it ends only when the tree stops or aborts it.
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            Behaviour.Pointer.SetUndergroundState(false);
        }
    }
}
