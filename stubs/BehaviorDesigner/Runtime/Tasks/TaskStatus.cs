// Stand-in for Behavior Designer's TaskStatus: the result of a task's update.
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }
}
