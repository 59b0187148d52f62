// Stand-in for Behavior Designer's Sequence: runs its children until one does not succeed.
namespace BehaviorDesigner.Runtime.Tasks
{
    public class Sequence : Composite
    {
        public override TaskStatus OnUpdate()
        {
            // A sequence that aborts itself stops once a condition before its running child answers otherwise.
            if (Index > 0 && Aborts(AbortType.Self) && ConditionsChanged(Index))
            {
                Children[Index].Abort();
                return TaskStatus.Failure;
            }
            for (; Index < Children.Count; Index++)
            {
                TaskStatus status = Children[Index].Tick();
                if (status != TaskStatus.Success)
                {
                    return status;
                }
            }
            return TaskStatus.Success;
        }
    }
}
