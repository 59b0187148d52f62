/*
 * Condition node that holds while TimeController reports the game as paused.
 */
using BehaviourTreeCore.Nodes;
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo")]
    public class GamePausedCondition : Condition
    {
        protected override bool Met() => TimeController.IsPaused;
    }
}
