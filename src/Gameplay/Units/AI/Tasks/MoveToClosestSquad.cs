/*
 * Moves toward the closest player group on each tick and keeps running. It fails when no player
 * group is found or the result is not a Group. It never returns Success, so a parent node decides
 * when it stops.
 */
using BehaviorDesigner.Runtime.Tasks;
using Utilities.Extensions;
using Gameplay.Units.Interfaces;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Immigrants")]
    public class MoveToClosestSquad : BehaviourConditional<Group>
    {
        public override TaskStatus OnUpdate()
        {
            if (Behaviour.TryGetClosestPlayerGroup(out var squad))
            {
                if (squad is Group group)
                {
                    Behaviour.Movement.MoveTo(group);
                    return TaskStatus.Running;
                }
            }

            return TaskStatus.Failure;
        }
    }
}
