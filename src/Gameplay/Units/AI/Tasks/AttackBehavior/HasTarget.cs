/*
 * Condition that succeeds when the shared group's target handler holds a target and fails
 * otherwise; it reads the group as IGroup rather than the concrete Group.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using Utilities.Extensions;

// ReSharper disable once CheckNamespace
namespace Gameplay.Units.AI.Tasks.AttackBehavior
{
    [TaskCategory("Selrozo/Attack")]
    [UsedImplicitly]
    public class HasTarget : Conditional
    {
        public SharedBehaviour GroupBehaviour;

        private IGroup _group;
        
        public override TaskStatus OnUpdate()
        {
            _group = (IGroup) GroupBehaviour.Value;
            if (_group.TargetHandler.Target.IsNull())
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
