// Stand-in for Behavior Designer's ParentTask: a task that runs the tasks below it.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();

        internal override void Abort()
        {
            foreach (Task child in Children)
            {
                child.Abort();
            }
            base.Abort();
        }
    }
}
