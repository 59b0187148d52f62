using System;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;
using Object = UnityEngine.Object;

namespace Gameplay.Units.Enemy
{
    /// <summary>
    /// Tracks a group's current target plus a perpetual target used when a temporary one ends.
    /// </summary>
    public class TargetHandler
    {
        private readonly IGroup _group;
        
        private ITargetable _target;
        private ITargetable _absoluteTarget;

        public TargetHandler(IGroup group)
        {
            _group = group;
        }

        [CanBeNull]
        public ITargetable Target => _target;
        public float CurrentOpponentsNumberModifer { get; private set; }
        public ITargetable PreviousTarget { get; private set; }
        public event Action<IGroup> OnTargetChanged;
        public bool IsAttackingHq => _absoluteTarget is Buildings.Building building && building.IsHq;
        public Vector3 RunAwayDirection => _group.TargetSelector.RunDirection;

        /// <summary>
        /// Main method to change target of member/group.
        /// </summary>
        /// <param name="value">New target value.</param>
        /// <param name="temporary">Whether target is temporary or perpetual.</param>
        /// <param name="canBeInterrupt">Target can be changed after using TargetSelector.</param>
        public void SetTarget(ITargetable value, bool temporary = true, bool canBeInterrupt = true)
        {
            // Selector enablement is updated on every call, even when the target does not change.
            _group.TargetSelector.Enable = canBeInterrupt;
            if (!temporary) { _absoluteTarget = value; }
            
            // Clearing a target falls back to the perpetual one while that can still be targeted,
            // otherwise clears both.
            if (value == null)
            {
                if (_absoluteTarget.IsNull() || !_absoluteTarget.CanBeTargeted(_group))
                {
                    _absoluteTarget = null;
                }
                else
                {
                    value = _absoluteTarget;
                }
            }

            bool changed = Target != value;

            // PreviousTarget is overwritten even when the target stays the same.
            PreviousTarget = _target;
            _target = value;

            if (!changed) { return; }
            
            OnTargetChanged?.Invoke(_group);
            
            if (!_target.IsNull())
            {
                CurrentOpponentsNumberModifer = _group.TargetSelector.GetOpponentsModifer(_target);
                // Registers the group with the new target; nothing here unregisters it from the
                // old target.
                _target.OpponentsContainer.AddTargetedBy(_group);
            }
            else
            {
                // -1 marks the state with no target.
                CurrentOpponentsNumberModifer = -1;
            }
        }

        /// <summary>
        /// Checks whether target is different from absoluteTarget
        /// </summary>
        public bool IsTargetTemporary() { return !_target.IsNull() && _target != _absoluteTarget; }

        /// <summary>
        /// Try to change target from arg.
        /// </summary>
        /// <param name="obj">Object that should not be null.</param>
        /// <param name="temporary">Parameter to pass into SetTarget method.</param>
        /// <param name="canBeInterrupt">Parameter to pass into SetTarget method.</param>
        private void TestTarget(GameObject obj, bool temporary, bool canBeInterrupt)
        {
            if (obj.TryGetComponent(out Structure structure))
            {
                SetTarget(structure, temporary, canBeInterrupt);
            }
            else if (obj.TryGetComponent(out Group group))
            {
                SetTarget(group, temporary, canBeInterrupt);
            }
            else if (obj.TryGetComponent(out Character character))
            {
                SetTarget(character, temporary, canBeInterrupt);
            }
        }

        /// <summary>
        /// Checks whether target is not null
        /// </summary>
        public bool HasTarget() { return !Target.IsNull(); }
    }
}
