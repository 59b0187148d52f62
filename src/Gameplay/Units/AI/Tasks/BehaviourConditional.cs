/*
 * Base for conditional tasks that need a component of type T. The component is re-read from the
 * shared variable each time the task starts, so subclasses use Behaviour only after OnStart.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.AI.Tasks
{
    public class BehaviourConditional<T> : Conditional where T : Behaviour
    {
        public SharedBehaviour SharedBehaviour;
        protected T Behaviour;

        public override void OnStart()
        {
            base.OnStart();
            
            Behaviour = (T) SharedBehaviour.Value;
        }
    }
}
