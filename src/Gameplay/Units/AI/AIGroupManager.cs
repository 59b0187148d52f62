/*
 * Switches the Behavior Designer tree that a group runs and gives the new tree a reference to the
 * group. The tree is disabled, its external behaviour swapped, the group written into the shared
 * variable named "Group", and then the tree is re-enabled. Setting the variable before enabling
 * lets tasks that read it when they start find it filled. HasActiveAI becomes true only after a
 * real swap.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Core.EnterableSystem;
using Gameplay.Rebuilding;
using Gameplay.Units.Enemy.TargetAppetite;
using Gameplay.Units.Targets;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.AI
{
    public class AIGroupManager : MonoBehaviour
    {
        [SerializeField] private Group _group;
        [SerializeField] private Behavior _behaviorTree;
        
        public bool HasActiveAI { get; private set; }
        
        public void SetExternalBehavior(ExternalBehavior externalBehavior)
        {
            // Passing the current behaviour again restarts nothing and leaves HasActiveAI
            // unchanged.
            if (_behaviorTree.ExternalBehavior == externalBehavior)
                return;
            
            _behaviorTree.DisableBehavior();
            _behaviorTree.ExternalBehavior = externalBehavior;
            SetBehavior(nameof(Group), _group);
            _behaviorTree.EnableBehavior();
            
            HasActiveAI = true;
        }
        
        /// <summary>
        /// Wraps the component in a SharedBehaviour so the tree can store it under the given name.
        /// </summary>
        private void SetBehavior(string variableName, Behaviour behaviour)
        {
            var behaviourVariable = new SharedBehaviour
            {
                Value = behaviour
            };
            
            _behaviorTree.SetVariable(variableName, behaviourVariable);
        }
        
        /// <summary>
        /// In the editor this overwrites both serialized fields with components found on the same
        /// GameObject.
        /// </summary>
        private void OnValidate()
        {
            _group = GetComponent<Group>();
            _behaviorTree = GetComponent<Behavior>();
        }
    }
}
