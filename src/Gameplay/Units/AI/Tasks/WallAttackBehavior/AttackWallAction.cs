/*
 * Tasks that make a group destroy the wall its WallOnPathFinder holds. HasWallToDestroy succeeds
 * while such a wall is set. For each new wall, AttackWall gets attack points for the character
 * count along the attack direction and shuffles them. Each tick every character is either stopped
 * and attacking or sent to its point. The task succeeds and clears the wall once the wall's health
 * is dead.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Rebuilding.Walls;
using Gameplay.Units.Characters;
using Gameplay.Units.Movements;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using Unity.Mathematics;
using UnityEngine;

namespace Gameplay.Units.AI.Tasks.WallAttackBehavior
{
    [TaskCategory("Selrozo/Wall")]
    public class AttackWall : Action
    {
        public SharedBehaviour GroupBehaviour = null;
        private Group _group;
        private readonly List<Vector3> _attackPoints = new List<Vector3>();
        private WallOnPathFinder _wallOnPathFinder;
        private Unity.Mathematics.Random _random;
        private uint _seed;
        private Wall _currentWall;

        public override void OnAwake()
        {
            // Drawn once per task instance, so every shuffle made by this instance uses the same
            // seed.
            _seed = (uint) UnityEngine.Random.Range(0, 1000000);
        }

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            _wallOnPathFinder = _group.WallOnPathFinder;
        }

        public override TaskStatus OnUpdate()
        {
            Wall targetWall = _wallOnPathFinder.Wall;
            if (targetWall == null)
            {
                return TaskStatus.Failure;
            }

            // Set on every running tick and cleared in OnEnd, so the flag is only true while this
            // task is active.
            _wallOnPathFinder.WallIsAttacked = true;
            // Points are recomputed only when the target wall changes, which keeps each
            // character's assigned point stable across ticks.
            if (_currentWall != targetWall)
            {
                _wallOnPathFinder.Wall.GetAttackPoints(_wallOnPathFinder.AttackDirection.normalized,_group.Characters.Count, _attackPoints);

                // Re-seeding before each shuffle makes the order repeatable for this instance
                // whenever a wall is taken.
                _random.InitState(_seed);
                _attackPoints.Shuffle(ref _random);
                _currentWall = targetWall;
            }

            // Entries are added in character order, so buffer entry i belongs to character i.
            List<Vector3> destination = _group.Movement.GetEndPointsBuffer();
            bool needsToMove = false;
            for (int i = 0; i < _group.Characters.Count; i++)

            {
                Character character = _group.Characters[i];
                // Character i takes the i-th shuffled point. The list was filled for the character
                // count at the moment the wall was taken.
                Vector3 endPoint = _attackPoints[i];
                Vector3 closestPoint = Closest.PointSegment(character.Position, targetWall.Segment);
                float characterReach = character.FightModule.GetCombatStats().Reach;
                bool inAttackRange = character.FightModule.IsInAttackRange(closestPoint, characterReach);
                // A squared distance below 2 means the character is within about 1.41 units of its
                // point.
                bool closeToEndPoint = (endPoint - character.Position).sqrMagnitude < 2;
                if (inAttackRange || closeToEndPoint)
                {
                    character.Movement.StopMoving();
                    // A stopped character still gets an entry, its own position, so a group MoveTo
                    // keeps one endpoint per character.
                    destination.Add(character.Movement.Position);
                    if (character.FightModule.IsAttackOnCooldown() == false)
                    {
                        character.FightModule.Attack(targetWall);
                    }
                }
                else
                {
                    needsToMove = true;
                    destination.Add(endPoint);
                }
            }

            // MoveTo is called only when at least one character is out of place.
            if (needsToMove)
            {
                _group.Movement.MoveTo(destination);
            }

            if (targetWall.Health.IsDead())
            {
                _wallOnPathFinder.ClearWall();
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            _wallOnPathFinder.WallIsAttacked = false;
            _group.Movement.StopMoving();
            // Clearing this makes a later start recompute and reshuffle the points, even for the
            // same wall.
            _currentWall = null;
            base.OnEnd();
        }
    }

    [TaskCategory("Selrozo/Wall")]
    public class HasWallToDestroy : Conditional
    {
        public SharedBehaviour GroupBehaviour;
        private WallOnPathFinder _wallOnPathFinder;

        /// <summary>
        /// The finder is fetched through the Group component on the shared behaviour. The condition
        /// then succeeds while the finder holds a non-null wall.
        /// </summary>
        public override void OnStart()
        {
            _wallOnPathFinder = GroupBehaviour.Value.GetComponent<Group>().WallOnPathFinder;
        }

        public override TaskStatus OnUpdate()
        {
            if (_wallOnPathFinder.Wall != null)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
