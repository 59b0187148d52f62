// Stand-in for Behavior Designer's Selector: runs its children until one does not fail.
namespace BehaviorDesigner.Runtime.Tasks
{
    public class Selector : Composite
    {
        public override TaskStatus OnUpdate()
        {
            // An earlier branch that aborts lower priorities takes over once its conditions answer otherwise; a tree
            // reference stands for the root of the tree it runs.
            for (int i = 0; i < Index; i++)
            {
                Task child = Children[i] is BehaviorTreeReference reference ? reference.GetExternalBehaviors()[0].RootTask : Children[i];
                if (child is Composite branch && branch.Aborts(AbortType.LowerPriority)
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
