/*
 * Chooses what a group attacks by scoring nearby targets with an appetite value and keeping the
 * highest score. Every 0.5 gameplay seconds it scans the collision detector's groups and, when the
 * group is hostile to the player, also its buildings (and the groups inside them), characters,
 * towers, gates and, for the Infected fraction, farmlands. The same scan averages the directions
 * to everything currently attacking the group and stores the opposite as RunDirection. After each
 * scan a temporary group target that has moved beyond detection radius plus chase range is
 * dropped.
 */
using Controllers;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using Pathfinding;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Gameplay.Units.Enemy
{
    public class TargetSelector : IUpdatable
    {
        public Vector3 RunDirection { get; private set; }

        private readonly IGroup _group;
        private float _currentRefreshTime;
        /// <summary>
        /// Interval in gameplay seconds between scans; FindTarget resets the countdown to this
        /// value.
        /// </summary>
        private readonly float _refreshTimeGts = 0.5f;
        public bool Enable = true;

        public TargetSelector(IGroup group)
        {
            _group = group;
        }
        
        public void CustomUpdate()
        {
            // Enable is a public field, so checking it here stops both the countdown and the
            // rescans.
            if (!Enable) 
                return;
            
            _currentRefreshTime -= TimeController.GameplayDeltaTime;

            if (_currentRefreshTime <= 0)
            {
                FindTarget();
                CheckIfTargetIsInRange();
            }
        }
        
        private void CheckIfTargetIsInRange()
        {
            // Only group targets marked temporary are subject to the chase-range limit; other
            // targets are left alone here.
            if (_group.TargetHandler.Target is not IGroup targetGroup) 
                return;
            
            if(!_group.TargetHandler.IsTargetTemporary())
                return;

            if ((targetGroup.Position - _group.Position).magnitude >
                _group.CollisionDetector.Radius + _group.Draft.TargetSelectionModifiers.ChaseRange)
                _group.TargetHandler.SetTarget(null, true, true);
        }

        /// <summary>
        /// Can also be called directly, so it repeats the Enable check and restarts the refresh
        /// countdown itself.
        /// </summary>
        public void FindTarget()
        {
            if (!Enable) 
                return;
            
            if (_group.IsEmpty()) 
                return;
            
            _currentRefreshTime = _refreshTimeGts;
            
            ITargetable enemyTarget = null;
            // Starting at float.MinValue with a strict greater-than test means a candidate scoring
            // exactly MinValue, such as one with TargetType.None, can never be chosen.
            float maxAppetite = float.MinValue;
            Vector3 directionToEnemy = Vector3.zero;
            int sum = 0;

            CalculateTarget(_group.CollisionDetector.Groups, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);

            if (_group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
            {
                if (_group.Fraction == Fraction.Infected)
                    CalculateTarget(_group.CollisionDetector.Farmlands, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                
                CalculateTarget(_group.CollisionDetector.Buildings, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                CalculateTarget(_group.CollisionDetector.Characters, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                CalculateTarget(_group.CollisionDetector.Towers, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);
                CalculateTarget(_group.CollisionDetector.Gates, ref enemyTarget, ref maxAppetite, ref directionToEnemy, ref sum);   
            }

            if (sum > 0)
            {
                // Averages the vectors to attackers and flips them so RunDirection points away;
                // attackers at offsets (2,0,0) and (0,0,2) give (1,0,1) and then (-1,0,-1). The
                // result is not normalized.
                directionToEnemy = directionToEnemy / sum;
                directionToEnemy *= -1;
                RunDirection = directionToEnemy;
            }
            else
            {
                RunDirection = Vector3.zero;
            }

            // A chosen target that is not a group, Structure or Character matches no case and
            // leaves the current target unchanged.
            switch (enemyTarget)
            {
                case IGroup group:
                    _group.TargetHandler.SetTarget(group, true, true);
                    break;
                case Structure structure:
                    _group.TargetHandler.SetTarget(structure, true, true);
                    break;
                case Character character:
                    _group.TargetHandler.SetTarget(character, true, true);
                    break;
                case null:
                    _group.TargetHandler.SetTarget(null, true, true);
                    break;
            }
        }

        private void CalculateTarget(IReadOnlyCollection<ITargetable> objects, ref ITargetable enemyTarget,
            ref float maxAppetite, ref Vector3 directionToEnemy, ref int sum)
        {
            foreach (var target in objects)
            {
                // Groups sheltering in a building are scored before the building itself, so both
                // compete for the target.
                if (target is Building building)
                    CalculateTarget(building.GroupsInside.ToList(), ref enemyTarget, ref maxAppetite, ref directionToEnemy,
                        ref sum);

                TestCandidate(ref enemyTarget, ref maxAppetite, target, ref directionToEnemy, ref sum);
            }
        }

        private void TestCandidate(ref ITargetable enemyTarget, ref float maxAppetite, ITargetable candidate,
            ref Vector3 directionToEnemy, ref int sum)
        {
            // Attackers are counted for RunDirection before the targetability check, so a
            // candidate that cannot be targeted still pushes the group away.
            if (IsAttackedBy(candidate))
            {
                directionToEnemy += candidate.Position - _group.Position;
                sum += 1;
            }

            if (!candidate.CanBeTargeted(_group)) 
                return;

            // HumanInAbandoned candidates are ignored beyond detection radius times
            // HumanInAbandonViewRange; the comparison uses squared lengths to avoid a square root.
            if (candidate.TargetType == TargetType.HumanInAbandoned &&
                Vector3.SqrMagnitude(candidate.Position - _group.Position) >
                Mathf.Pow(_group.CollisionDetector.Radius * _group.Draft.TargetSelectionModifiers.HumanInAbandonViewRange, 2))
                return;

            var candidateAppetite = GetTargetAppetite(candidate);

            if (candidateAppetite > maxAppetite)
            {
                maxAppetite = candidateAppetite;
                enemyTarget = candidate;
            }
        }

        private bool IsAttackedBy(ITargetable candidate)
        {
            switch (candidate)
            {
                // Only concrete Group instances are checked by their target handler; other group
                // implementations fall to the default and never count as attackers.
                case Group group:
                    return group.TargetHandler.Target == _group;
                case Tower tower:
                    return tower.IsAttacking(_group);
                case Gate gate:
                    return gate.IsAttacking(_group);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The score is a product of five modifiers from the group's draft, so a zero in any of
        /// them zeroes the score.
        /// </summary>
        public float GetTargetAppetite(ITargetable target)
        {
            if (target.TargetType == TargetType.None) return float.MinValue;

            var modifiers = _group.Draft.TargetSelectionModifiers;

            var typeMod = modifiers.GetTargetTypeModifier(target.TargetType);
            var sqrDistance = Vector3.SqrMagnitude(_group.Position - target.Position);
            // Mathf.Lerp clamps t to 0..1 and t is a squared-distance ratio: at half the detection
            // radius t is 0.25, so the value stays closer to InAttackRange, and at or beyond the
            // radius it equals InViewRange.
            var rangeMod = Mathf.Lerp(modifiers.InAttackRange, modifiers.InViewRange,
                sqrDistance / (_group.CollisionDetector.Radius * _group.CollisionDetector.Radius));
            var attackingByModifer = target is IGroupEnemy enemy && enemy.IsAttacking(_group)
                ? modifiers.Attack
                : modifiers.NotAttack;

            var current = _group.TargetHandler.Target == target;
            var currentModifier = current ? modifiers.IsCurrentTarget : modifiers.NotCurrentTarget;
            // With Opponents 4 and an OpponentNumber of 2, t is 0.5 and the modifier lies halfway
            // between 1 and Appetite; 4 or more opponents give Appetite.
            var opponentsNumberModifer =
                Mathf.Lerp(1, modifiers.Appetite, (float) target.OpponentNumber / modifiers.Opponents);
            // For the current target the handler's stored modifier replaces the freshly computed
            // one.
            if (current)
                opponentsNumberModifer = _group.TargetHandler.CurrentOpponentsNumberModifer;

            return typeMod * rangeMod * attackingByModifer * opponentsNumberModifer * currentModifier;
        }

        public float GetOpponentsModifer(ITargetable target)
        {
            var modifiers = _group.Draft.TargetSelectionModifiers;
            return Mathf.Lerp(1, modifiers.Appetite, (float) target.OpponentNumber / modifiers.Opponents);
        }
    }
}
