// Stand-in for Behavior Designer's ExternalBehavior: a tree asset; its tasks are editor data, so it holds none.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class ExternalBehavior : ScriptableObject
    {
        public List<T> FindTasks<T>() where T : Task
        {
            return new List<T>();
        }
    }
}
