/*
 * Succeeds when water lies within the group's radius plus Threshold. With Radius 3 and the default
 * 5, the distance checked is 8.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class IsInWater : GroupConditional
    {
        public float Threshold = 5;

        public override TaskStatus OnUpdate()
        {
            return Group.InDistanceFromWater(Group.Radius + Threshold) ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
