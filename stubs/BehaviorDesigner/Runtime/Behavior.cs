// Stand-in for Behavior Designer's Behavior component: holds its tree asset and variables and reports when it starts; the trees themselves are editor data and are not run.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        public delegate void BehaviorHandler(Behavior behavior);

        private readonly Dictionary<string, SharedVariable> _variables = new Dictionary<string, SharedVariable>();
        private bool _running;

        public event BehaviorHandler OnBehaviorStart;

        public ExternalBehavior ExternalBehavior { get; set; }

        public void EnableBehavior()
        {
            if (_running)
            {
                return;
            }

            _running = true;
            OnBehaviorStart?.Invoke(this);
        }

        public void DisableBehavior()
        {
            _running = false;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            item.Name = name;
            _variables[name] = item;
        }

        public List<T> FindTasks<T>() where T : Task
        {
            return new List<T>();
        }
    }
}
