/*
 * Asks the shared group to refresh its target when the task starts; all of its work happens in
 * OnStart, as no OnUpdate is defined here.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.AI.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks.AttackBehavior
{
    [TaskCategory("Selrozo/Attack")]
    public class RefreshTarget : Action
    {
        public BehaviorDesigner.Runtime.SharedBehaviour GroupBehaviour;
        
        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            _group.RefreshTarget();
        }
    }
}
