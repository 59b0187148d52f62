// Stand-in for Behavior Designer's Behavior component: while enabled it runs its external tree once a frame, a copy of its own with the shared variables bound by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        public delegate void BehaviorHandler(Behavior behavior);

        [SerializeField] private ExternalBehavior externalBehavior;
        private readonly Dictionary<string, SharedVariable> _variables = new Dictionary<string, SharedVariable>();
        private ExternalBehavior _tree;
        private bool _running;

        public event BehaviorHandler OnBehaviorStart;

        public ExternalBehavior ExternalBehavior
        {
            get => externalBehavior;
            set => externalBehavior = value;
        }

        /// <summary>Starts the tree afresh: its tasks are made for this behaviour, handed out and woken.</summary>
        public void EnableBehavior()
        {
            if (_running)
            {
                return;
            }

            _running = true;
            _tree = (ExternalBehavior)Copy(ExternalBehavior);
            OnBehaviorStart?.Invoke(this);
            var tasks = new List<Task>();
            ExternalBehavior.Collect(_tree?.RootTask, tasks, true);
            tasks.ForEach(task => task.OnAwake());
        }

        public void DisableBehavior()
        {
            _tree?.RootTask?.Abort();
            _tree = null;
            _running = false;
        }

        /// <summary>A variable of a name the tree already uses takes the new value, so its tasks see it.</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            if (_variables.TryGetValue(name, out SharedVariable bound))
            {
                bound.SetValue(item.GetValue());
                return;
            }
            item.Name = name;
            _variables[name] = item;
        }

        public List<T> FindTasks<T>() where T : Task
        {
            return _tree == null ? new List<T>() : _tree.FindTasks<T>();
        }

        /// <summary>A tree of its own starts when the component starts.</summary>
        private void Start()
        {
            EnableBehavior();
        }

        /// <summary>A tree that has finished starts again on the next frame.</summary>
        private void Update()
        {
            if (_running)
            {
                _tree?.RootTask?.Tick();
            }
        }

        /// <summary>
        /// A part of the tree as this behaviour runs it: tasks and trees are made anew with their saved fields copied, as
        /// they load; a shared variable with a name is this behaviour's variable of that name.
        /// </summary>
        private object Copy(object value)
        {
            if (value is SharedVariable shared)
            {
                if (!string.IsNullOrEmpty(shared.Name) && _variables.TryGetValue(shared.Name, out SharedVariable bound))
                {
                    return bound;
                }
                var variable = (SharedVariable)Activator.CreateInstance(shared.GetType());
                variable.Name = shared.Name;
                variable.SetValue(shared.GetValue());
                if (!string.IsNullOrEmpty(shared.Name))
                {
                    _variables[shared.Name] = variable;
                }
                return variable;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType(), value is Array ? new object[] { list.Count } : new object[0]);
                for (int i = 0; i < list.Count; i++)
                {
                    if (copy.IsFixedSize)
                    {
                        copy[i] = Copy(list[i]);
                    }
                    else
                    {
                        copy.Add(Copy(list[i]));
                    }
                }
                return copy;
            }
            if (!(value is Task) && !(value is ExternalBehavior))
            {
                return value;
            }
            object made = value is ExternalBehavior ? ScriptableObject.CreateInstance<ExternalBehavior>() : Activator.CreateInstance(value.GetType());
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = value.GetType(); type != typeof(object) && type != typeof(ScriptableObject); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(fields))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsNotSerialized)
                    {
                        field.SetValue(made, Copy(field.GetValue(value)));
                    }
                }
            }
            return made;
        }
    }
}
