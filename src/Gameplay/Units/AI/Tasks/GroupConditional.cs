/*
 * Base for conditionals about a group. On each start it casts the shared variable to Group, so
 * subclasses can read Group in OnUpdate.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks
{
    public abstract class GroupConditional : Conditional
    {
        [UsedImplicitly] public SharedBehaviour GroupBehavior;
        protected Group Group;

        public override void OnStart()
        {
            Group = (Group)GroupBehavior.Value;
        }
    }
}
