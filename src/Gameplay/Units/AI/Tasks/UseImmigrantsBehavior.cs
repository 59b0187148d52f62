using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Immigrants")]
    public class UseImmigrantsBehavior : BehaviourConditional<Group>
    {
        public override TaskStatus OnUpdate()
        {
            // Failing here is the only way to steer the tree away: it happens only when the group
            // converts into a spawn point and its immigrants have no state yet.
            if (Behaviour.ConvertIntoSpawnPoint && Behaviour.ImmigrantsState == Immigrants.ImmigrantsState.None)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
