/*
 * Succeeds when the group's first character has reached its movement destination. The group is
 * read from the shared variable on every tick, and only that one character is checked.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class HasReachedDestination : Conditional
    {
        public SharedBehaviour GroupBehaviour;

        private Group _group;

        public override TaskStatus OnUpdate()
        {
            _group = (Group) GroupBehaviour.Value;
            return _group.Characters[0].Movement.HasReachedDestination() ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
