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
            // converts into a spawn point and its immigrants are free.
            if (Behaviour.ConvertIntoSpawnPoint && Behaviour.ImmigrantsState == Buildings.Immigrant.ImmigrantState.Free)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
