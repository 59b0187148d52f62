/*
 * Periodically picks the group's target by appetite and works out a direction to flee from
 * threats. Update counts a timer down with gameplay delta time. At zero, FindTarget resets the
 * timer, scores candidates from the collision detector's lists through the target handler's
 * GetTargetAppetite, and passes the best one to the handler's SetTarget. CheckIfTargetIsInRange
 * then drops a temporary group target that has left view plus chase range. While scanning, each
 * enemy group or tower met adds its offset to a sum that becomes RunDirection.
 */
using System.Collections.Generic;
using DG.Tweening;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using Gameplay.Units.Comparers;
using Gameplay.Units.Enemy.TargetAppetite;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities.Extensions;
using Debug = UnityEngine.Debug;

namespace Gameplay.Units.Enemy
{
        public class EnemyTargetSelector : MonoBehaviour
        {
            [SerializeField]
            private Group _group;
            
            [SerializeField]
            private float _refreshTimeGts = 10;

            public Vector3 RunDirection { get; private set; }

            /// <summary>
            /// Starts at zero, so the first Update already runs a search.
            /// </summary>
            private float _currentRefreshTime = 0;
            
            public void Update()
            {
                _currentRefreshTime -= Controllers.Time.TimeController.GameplayDeltaTime;
                
                if(_currentRefreshTime <= 0)
                {
                    FindTarget();
                    CheckIfTargetIsInRange();
                }
            }

            private void CheckIfTargetIsInRange()
            {
                var group = _group.TargetHandler.Target as Group;
                if(group == null) return;
                // Only temporary targets are dropped; an absolute target set with temporary false
                // is kept however far away it is.
                if (_group.TargetHandler.IsTargetTemporary() == false) return;
                // For example, with ViewRange 20 and ChaseRange 5, a target group 26 units away is
                // dropped.
                if ((group.Position - _group.Position).magnitude > _group.ViewRange + _group.Draft.TargetSelectionModifiers.ChaseRange)
                {
                    _group.TargetHandler.SetTarget(null);
                }
            }

            public void FindTarget()
            {
                // A disabled selector returns before the timer reset; GroupTargetHandler.SetTarget
                // disables it when the new target cannot be interrupted.
                if(enabled == false) return;
                
                _currentRefreshTime = _refreshTimeGts;

                IEnemyTarget enemyTarget = null;
                // Only a strictly higher appetite replaces the best candidate, so a None-type
                // target, scored float.MinValue, is never chosen and ties keep the earlier
                // candidate.
                var maxAppetite = float.MinValue;
                Vector3 directionToEnemy = Vector3.zero;
                int sum = 0;
                
                CalculateTarget(_group.CollisionDetector.Groups,ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                
                // Groups are always scanned; the other lists are scanned only when the player is
                // hostile, and farmlands only for infected groups.
                if (_group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
                {
                    if (_group.Fraction == Fraction.Infected)
                    {
                        CalculateTarget(_group.CollisionDetector.Farmlands,ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                    }

                    
                        CalculateTarget(_group.CollisionDetector.Buildings, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                        
                    CalculateTarget(_group.CollisionDetector.Characters, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                    CalculateTarget(_group.CollisionDetector.Towers, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                    CalculateTarget(_group.CollisionDetector.Gates, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                }

                // RunDirection is the negated mean offset to threats and is not normalized:
                // threats at (10,0,0) and (0,0,10) give (-5,0,-5).
                if (sum > 0)
                {
                    directionToEnemy /= (float)sum;
                    directionToEnemy *= -1;
                    RunDirection = directionToEnemy;
                }
                else
                {
                    RunDirection = Vector3.zero;
                }

                // A target of any other type matches no case and leaves the handler's target
                // unchanged.
                switch (enemyTarget)
                {
                    case Group group:
                        _group.TargetHandler.SetTarget(group);
                        break;
                    case Structure structure:
                        _group.TargetHandler.SetTarget(structure);
                        break;
                    case Character character:
                        _group.TargetHandler.SetTarget(character);
                        break;
                    case null:
                        _group.TargetHandler.SetTarget(null);
                        break;
                }
            }

            private void CalculateTarget( IReadOnlyList<IEnemyTarget> objects, ref IEnemyTarget enemyTarget, ref float maxAppetite, ref Vector3 directionToEnemy, ref int sum)
            {
                foreach (var unit in objects)
                {
                    // Characters inside a building are tested before the building itself, so with
                    // equal appetite the occupant wins.
                    if (unit is Building building)
                        CalculateTarget(building.CharactersInside, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);

                    TestCandidate(ref enemyTarget, ref maxAppetite, unit, ref directionToEnemy, ref sum);
                }
            }

            private void TestCandidate(ref IEnemyTarget enemyTarget, ref float maxAppetite, IEnemyTarget candidate, ref Vector3 directionToEnemy, ref int sum)
            {
                // Threats count toward the run direction even when they cannot be targeted; towers
                // count whatever their affiliation.
                if (CanBeAttackedBy(candidate))
                {
                    directionToEnemy += (candidate.Position - _group.Position);
                    sum++;
                }

                if (candidate.CanBeTargeted(_group) == false) 
                    return;

                if (candidate.TargetType == TargetType.HumanInAbandoned)
                {
                    var distance = Vector3.SqrMagnitude(candidate.Position - _group.Position);
                    
                    // Squared distances avoid a square root: ViewRange 20 with modifier 0.5 allows
                    // up to 10 units, compared as 100.
                    if(distance > Mathf.Pow(_group.ViewRange * _group.Draft.TargetSelectionModifiers.HumanInAbandonViewRange, 2))
                        return;
                }
                
                var newAppetite = _group.TargetHandler.GetTargetAppetite(candidate);
                if (newAppetite > maxAppetite)
                {
                    maxAppetite = newAppetite;
                    enemyTarget = candidate;
                }
            }

            private bool CanBeAttackedBy(IEnemyTarget candidate)
            {
                switch (candidate)
                {
                    // The guarded group case falls through to the tower label, so both return
                    // true.
                    case Group group when _group.EnemiesProvider.IsEnemy(group):
                    case Rebuilding.Towers.Tower: return true;
                }

                return false;
            }
        }
    
}
