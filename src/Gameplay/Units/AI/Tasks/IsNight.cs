/*
 * Succeeds during the night range. SunsetHour is passed as the start and SunriseHour as the end of
 * TimeController's hour range check.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
using JetBrains.Annotations;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class IsNight : Conditional
    {
        public override TaskStatus OnUpdate()
        {
            return TimeController.IsHourBetween(TimeController.SunsetHour, TimeController.SunriseHour)
                ? TaskStatus.Success
                : TaskStatus.Failure;
        }
    }
}
