/*
 * Keeps the group's current target plus an optional absolute target that null requests fall back
 * to, scores candidates for EnemyTargetSelector, and precomputes attack positions. SetTarget
 * resolves null to the absolute target while it is still valid. On a real change it rebuilds
 * attack points, ends climbing, raises OnTargetChanged, refreshes the wall path finder and
 * registers the group in the target's opponents container. GetAttackPoint hands those positions
 * out by index.
 */
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.CollisionDetections;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Characters.States;
using Gameplay.Units.Enemy.TargetAppetite;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;
using Controllers;

namespace Gameplay.Units.Enemy
{
    public class GroupTargetHandler : MonoBehaviour
    {
        [SerializeField]
        private Group _group;
        [SerializeField] private EnemyTargetSelector _enemyTargetSelector;

        [SerializeField] private bool DrawAppetiteGizmo;

        [SerializeField] private CollisionDetector _collisionDetector;

        [SerializeField] private WallOnPathFinder _wallOnPathFinder;

        private ITarget _target;
        /// <summary>
        /// Set only by SetTarget with temporary false; a null request falls back to it while it is
        /// still targetable.
        /// </summary>
        private ITarget _absoluteTarget;
        private readonly List<Vector3> _attackPoints = new List<Vector3>();

        public event System.Action<Group> OnTargetChanged;

        public Quaternion WallAttackLookRotation { get; private set; }

        [CanBeNull] public ITarget Target => _target;

        public Vector3 RunAwayDirection => _enemyTargetSelector.RunDirection;

        public bool IsAttackingHq => (_absoluteTarget as Building) == BuildingsController.MainHeadquarter;
        

        public Vector3 GetAttackPoint(int index)
        {
            // Indexes past the computed points fall back to the target position, then to
            // Vector3.zero when there is no target.
            if (_attackPoints.Count > index)
            {
                return _attackPoints[index];
            }

            if (Target != null)
                return Target.Position;

            return Vector3.zero;
        }

        public float GetTargetAppetite(IEnemyTarget target)
        {
            if (target.TargetType == TargetType.None) return float.MinValue;
            
            
            TargetSelectionModifiers tsm = _group.Draft.TargetSelectionModifiers;
            
            float targetTypeModifier = tsm.GetTargetTypeModifier(target.TargetType);
            float sqrMagnitude = Vector3.SqrMagnitude(_group.Position - target.Position);
            // Lerp is clamped and driven by squared distance over squared view range: at half the
            // view range t is 0.25.
            float distanceModifier = Mathf.Lerp(tsm.InAttackRange, tsm.InViewRange, sqrMagnitude / (_group.ViewRange * _group.ViewRange));
            float isAttackingModifier = target.IsAttacking(_group) ? tsm.Attack : tsm.NotAttack;
            float isCurrentTargetModifier = Target == target ? tsm.IsCurrentTarget : tsm.NotCurrentTarget;
            // With Opponents 4 and two opponents the factor is halfway from 1 to Appetite; beyond
            // Opponents it stays at Appetite.
            float opponentModifier = Mathf.Lerp(1, tsm.Appetite, (float)target.OpponentNumber / tsm.Opponents);

            // A zero in any factor makes the whole score zero.
            return targetTypeModifier * distanceModifier * isAttackingModifier * opponentModifier * isCurrentTargetModifier;
        }
        
        
        public void SetTarget(ITarget value, bool temporary = true, bool canBeInterrupt = true)
        {
            // A non-interruptible target disables the selector's periodic search until a later
            // call passes canBeInterrupt true or SetState(true) runs.
            _enemyTargetSelector.enabled = canBeInterrupt;
            if (!temporary)
            {
                _absoluteTarget = value;
            }

            if (value == null)
            {
                // An absolute target that is not an IEnemyTarget is always restored; one that is
                // gets restored only while CanBeTargeted still holds for this group.
                if (_absoluteTarget.IsNull() == false &&
                    (!(_absoluteTarget is IEnemyTarget enemyTarget) || enemyTarget.CanBeTargeted(_group)))
                {
                    value = _absoluteTarget;
                }
                else
                {
                    _absoluteTarget = null;
                }
            }
            
            // Reference comparison: repeating the current target skips the attack point update,
            // the event and the opponent registration.
            var hasChanged = _target != value;
            
            _target = value;
            
            if (hasChanged)
            {
                UpdateAttackPoints();
                RestoreFromClimbState();
                OnTargetChanged?.Invoke(_group);
                _wallOnPathFinder.Refresh();
                if (_target is ITargetable targetable)
                    targetable.OpponentsContainer.AddTargetedBy(_group);
            }
        }
        
        

        private void UpdateAttackPoints()
        {
            // Cleared first, so if no valid wall exists GetAttackPoint falls back to the target
            // position.
            _attackPoints.Clear();

            switch (_target)
            {
                case Building building:
                {
                    var wall = building.WallsHandler.GetWallToAttack(_group.Position, _group.Movement.NnConstraint);
                    if (wall == null)
                    {
                        Debug.LogError($"All walls are invalid for building {building.RawBuilding.Data.OsmId}");
                        return;
                    }

                    WallAttackLookRotation = wall.LookAtRotation;
                    wall.GetAttackPositions(_group.Characters.Count, _attackPoints);
                    break;
                }
                case Structure structure:
                {
                    structure.GetAttackPoints(_group.Position, _group.GetRandom(), _group.Characters.Count, _attackPoints);
                    break;
                }
            }
        }

        private void RestoreFromClimbState()
        {
            for (int i = 0; i < _group.Characters.Count; i++)
            {
                Character character = _group.Characters[i];
                // A changed target ends any climb, returning climbing characters to their previous
                // state.
                if (character.StateMachine.InState<ClimbState>())
                {
                    character.StateMachine.SetPreviousState();
                }
            }
        }
        

        public bool IsTargetTemporary()
        {
            // True only while a target exists that differs from the absolute target.
            return _target.IsNull() == false && _target != _absoluteTarget;
        }

        public void AttackHq()
        {
            // The headquarters becomes the absolute target, still interruptible, so later null
            // requests fall back to it.
            SetTarget(BuildingsController.MainHeadquarter, false);
        }

        private void TestTarget(GameObject obj, bool temporary, bool canBeInterrupt)
        {
            // Component types are tried in the order Structure, Group, Character; the first match
            // wins.
            if (obj.TryGetComponent(out Structure structure))
            {
                SetTarget(structure, temporary, canBeInterrupt);
                return;
            }

            if (obj.TryGetComponent(out Group group))
            {
                SetTarget(group, temporary, canBeInterrupt);
                return;
            }

            if (obj.TryGetComponent(out Character character))
            {
                SetTarget(character, temporary, canBeInterrupt);
            }
        }

        public void SetState(bool state)
        {
            _wallOnPathFinder.enabled = state;
            _enemyTargetSelector.enabled = state;
        }
    }
}
