/*
 * Conditional that succeeds when it is time to hide. For a group, its lair finder decides. With no
 * group in the shared variable, the weather controller is asked directly with both arguments zero.
 * The weather controller is filled by AIManager's injection step.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Weather;
using JetBrains.Annotations;
using Zenject;

namespace Gameplay.Units.AI.Tasks
{
    [UsedImplicitly]
    [TaskCategory("Selrozo")]
    public class TimeToHide : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        
        [Inject] private WeatherController _weatherController;

        public override TaskStatus OnUpdate()
        {
            var group = (Group)GroupBehaviour.Value;

            if (group == null)
            {
                bool timeToHide = _weatherController.InfectedTimeToHide(0f, 0f);
                return timeToHide ? TaskStatus.Success : TaskStatus.Failure;
            }

            return group.LairFinder.TimeToHide() ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
