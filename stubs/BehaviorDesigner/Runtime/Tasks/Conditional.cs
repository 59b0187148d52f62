// Stand-in for Behavior Designer's Conditional: the base of tasks that test a condition.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Conditional : Task
    {
    }
}
