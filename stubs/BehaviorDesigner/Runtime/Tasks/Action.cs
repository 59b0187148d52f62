// Stand-in for Behavior Designer's Action: the base of tasks that act.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Action : Task
    {
    }
}
