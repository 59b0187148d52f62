/*
 * Connects a Behavior Designer tree on the same GameObject to the Zenject container, and lets
 * other code switch the tree on or off, swap its external behaviour and set shared variables. Each
 * time the tree starts, its tasks are passed to the container for injection. This includes tasks
 * inside trees referenced through BehaviorTreeReference nodes, so task classes with [Inject]
 * fields get their services. HasActiveAI follows the last Enable, Disable or external-behaviour
 * change.
 */
using BehaviorDesigner.Runtime;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.AI
{
    public class AIManager : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Filled by OnValidate from this GameObject's Behavior component; every method here
        /// assumes it is set.
        /// </summary>
        [SerializeField]
        private Behavior _behaviorTree;

        /// <summary>
        /// Used only from the start handler, to inject the tree's tasks.
        /// </summary>
        [Inject] private DiContainer _container;

        #endregion



        /// <summary>
        /// Changed only by Enable, Disable and SetExternalBehavior, not by the tree starting or
        /// stopping on its own.
        /// </summary>
        [UsedImplicitly] public bool HasActiveAI { get; private set; }



        /// <summary>
        /// Subscribing in Awake lets the handler catch the tree's starts; OnDestroy removes it
        /// again.
        /// </summary>
        private void Awake() => 
            _behaviorTree.OnBehaviorStart += BehaviorTreeOnOnBehaviorStart;

        private void OnDestroy() => 
            _behaviorTree.OnBehaviorStart -= BehaviorTreeOnOnBehaviorStart;

        private void BehaviorTreeOnOnBehaviorStart(Behavior behavior) => 
            InjectIntoBehavior(_container, behavior);

        private static void InjectIntoBehavior(DiContainer container, Behavior behavior)
        {
            var tasks = behavior.FindTasks<BehaviorDesigner.Runtime.Tasks.Task>();

            foreach (var task in tasks)
            {
                var externalTask = task as BehaviorDesigner.Runtime.Tasks.BehaviorTreeReference;
                if (externalTask != null)
                {
                    // A reference task points at other tree assets, so the tasks of each
                    // referenced tree are searched and injected separately; the reference task
                    // itself is still injected below.
                    var externalBehaviours = externalTask.GetExternalBehaviors();
                    foreach (ExternalBehavior externalBehavior in externalBehaviours)
                    {
                        externalBehavior.FindTasks<BehaviorDesigner.Runtime.Tasks.Task>().ForEach(container.Inject);
                    }
                }
                
                container.Inject(task);
            }
        }

        public void Disable()
        {
            // Stops the tree and then disables its component, in the reverse order of Enable.
            _behaviorTree.DisableBehavior();
            _behaviorTree.enabled = false;

            HasActiveAI = false;
        }

        public void Enable()
        {
            _behaviorTree.EnableBehavior();
            _behaviorTree.enabled = true;

            HasActiveAI = true;
        }
        
        public void SetExternalBehavior(ExternalBehavior externalBehavior)
        {
            // Reassigning the same asset would restart the tree, so that case returns early.
            if (_behaviorTree.ExternalBehavior == externalBehavior)
                return;
            
            _behaviorTree.DisableBehavior();
            _behaviorTree.ExternalBehavior = externalBehavior;
            _behaviorTree.EnableBehavior();

            // A null asset leaves the tree with nothing to run, so HasActiveAI turns false.
            HasActiveAI = externalBehavior != null;
        }

        public void SetBehavior(string variableName, Behaviour behaviour)
        {
            // Wraps the component in a shared variable, so tasks whose SharedBehaviour field is
            // bound to variableName read it through Value.
            var behaviourVariable = new SharedBehaviour {Value = behaviour};
            _behaviorTree.SetVariable(variableName, behaviourVariable);
        }

        private void OnValidate()
        {
            // Runs in the editor and binds the field to the Behavior component on this GameObject.
            _behaviorTree = GetComponent<Behavior>();
        }
    }
}
