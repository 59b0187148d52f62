// Stand-in for Behavior Designer's BehaviorTreeReference: a task that runs the external trees it holds, one after another, as a sequence runs its children.
namespace BehaviorDesigner.Runtime.Tasks
{
    public class BehaviorTreeReference : Action
    {
        public ExternalBehavior[] externalBehaviors;

        private int _index;

        public virtual ExternalBehavior[] GetExternalBehaviors()
        {
            return externalBehaviors;
        }

        public override void OnStart()
        {
            _index = 0;
        }

        public override TaskStatus OnUpdate()
        {
            ExternalBehavior[] trees = GetExternalBehaviors();
            for (; _index < trees.Length; _index++)
            {
                TaskStatus status = trees[_index].RootTask.Tick();
                if (status != TaskStatus.Success)
                {
                    return status;
                }
            }
            return TaskStatus.Success;
        }

        internal override void Abort()
        {
            foreach (ExternalBehavior tree in GetExternalBehaviors())
            {
                tree.RootTask.Abort();
            }
            base.Abort();
        }
    }
}
