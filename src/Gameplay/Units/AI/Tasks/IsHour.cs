/*
 * Succeeds while TimeController reports the current hour between StartHour and EndHour. How the
 * bounds are treated is left to IsHourBetween.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class IsHour : Conditional
    {
        public int StartHour;
        public int EndHour;

        public override TaskStatus OnUpdate()
        {
            return TimeController.IsHourBetween(StartHour, EndHour) ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
