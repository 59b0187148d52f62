/*
 * Action that asks the group's lair finder to search for a lair and reports Success after one
 * tick. Whether a lair was found is checked separately, as HasLair does.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Lair")]
    public class FindLair : Action
    {
        public SharedBehaviour GroupBehaviour;

        private Group _group;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
        }

        public override TaskStatus OnUpdate()
        {
            _group.LairFinder.Find();
            return TaskStatus.Success;
        }
    }
}
