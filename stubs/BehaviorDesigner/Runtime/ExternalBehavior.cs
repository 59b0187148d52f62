// Stand-in for Behavior Designer's ExternalBehavior: a tree asset, its root task holding the tree's tasks.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class ExternalBehavior : ScriptableObject
    {
        public Task RootTask;

        /// <summary>The tree's tasks of that type; the tasks of the trees it references are theirs.</summary>
        public List<T> FindTasks<T>() where T : Task
        {
            var found = new List<T>();
            Collect(RootTask, found, false);
            return found;
        }

        internal static void Collect<T>(Task task, List<T> found, bool referenced) where T : Task
        {
            if (task is T match)
            {
                found.Add(match);
            }
            if (task is ParentTask parent)
            {
                parent.Children.ForEach(child => Collect(child, found, referenced));
            }
            if (referenced && task is BehaviorTreeReference reference)
            {
                foreach (ExternalBehavior tree in reference.GetExternalBehaviors())
                {
                    Collect(tree.RootTask, found, true);
                }
            }
        }
    }
}
