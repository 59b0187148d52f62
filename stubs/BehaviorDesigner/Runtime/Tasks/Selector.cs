// Stand-in for Behavior Designer's Selector: runs its children until one does not fail.
namespace BehaviorDesigner.Runtime.Tasks
{
    public class Selector : Composite
    {
        public override TaskStatus OnUpdate()
        {
            // An earlier branch that aborts lower priorities takes over once its conditions answer otherwise.
            for (int i = 0; i < Index; i++)
            {
                if (Children[i] is Composite branch && branch.Aborts(AbortType.LowerPriority)
                    && branch.ConditionsChanged(branch.Children.Count))
                {
                    Children[Index].Abort();
                    Index = i;
                    break;
                }
            }
            for (; Index < Children.Count; Index++)
            {
                TaskStatus status = Children[Index].Tick();
                if (status != TaskStatus.Failure)
                {
                    return status;
                }
            }
            return TaskStatus.Failure;
        }
    }
}
