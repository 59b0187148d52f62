/*
 * Behavior tree action that makes a group fight whatever its target handler holds: a structure, an
 * enemy group, or something it cannot use. Each tick it dispatches on the target type. Buildings
 * are approached through an entrance or raycast attack points, with climbers scaling walls; other
 * structures are hit at per-character attack points; ranged characters look for firing spots with
 * a clear line. Per character it fills the movement end-point buffer, index matching character
 * index, then issues one group MoveTo. An attack that reports false clears the target, and partial
 * path calculation stays on between OnStart and OnEnd.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Characters;
using Gameplay.Units.Characters.States;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;
using MapOperator.Runtime.Utils.Extensions;
using Unity.Mathematics;
using Random = Unity.Mathematics.Random;

// ReSharper disable once CheckNamespace
namespace Gameplay.Units.AI.Tasks.AttackBehavior
{
    [TaskCategory("Selrozo/Attack")]
    [UsedImplicitly]
    public class AttackTarget : Action
    {
        /// <summary>
        /// Number of random firing spots GetAttackPosition tries before it falls back to the
        /// target's own position.
        /// </summary>
        private const int MaxFindPositionAttempts = 6;
        
        /// <summary>
        /// Shared variable holding the Group this task drives; it is cast on start and again in the
        /// priority and utility queries.
        /// </summary>
        public SharedBehaviour GroupBehaviour;
        
        private Group _group;

        /// <summary>
        /// Building attacked most recently and the ground-level spot where a melee character last
        /// found an attack point on it; on later ticks every character starts from that spot
        /// instead of the entrance.
        /// </summary>
        private Building _lastAttackedBuilding;
        private Vector3 _lastAttackPoint;

        public override void OnStart()
        {
            _group = (Group) GroupBehaviour.Value;
            // Partial path calculation is on only while this task runs; OnEnd turns it back off.
            _group.Movement.CalculatePartialPaths = true;
        }
        
        public override void OnEnd()
        {
            _group.Movement.CalculatePartialPaths = false;
            // After the fight the group picks its target afresh, and each character's stored
            // building attack point is dropped so a later attack starts from new raycasts.
            _group.RefreshTarget();

            _lastAttackedBuilding = null;
            
            foreach (Character character in _group.Characters)
            {
                character.FightModule.BuildingAttackData.Clear();
            }

            base.OnEnd();
        }
        
        public override TaskStatus OnUpdate()
        {
            // An empty group fails the task; a null target keeps it Running and waiting for one.
            if (_group.Characters.Count == 0) return TaskStatus.Failure;
            
            ITargetable target = _group.TargetHandler.Target;
           
            if (target == null) return TaskStatus.Running;
            
            // The when clauses carry out the attack as a side effect. When it reports false
            // (destroyed, emptied or out of reach), the unguarded case of the same type clears the
            // target. Unknown target types are cleared too. OnUpdate never returns Success.
            switch (target)
            {
                case Structure structureTarget when AttackStructure(structureTarget):
                    break;
                case Structure:
                    _group.TargetHandler.SetTarget(null);
                    break;
                case Group groupTarget when AttackGroup(groupTarget):
                    break;
                case Group:
                    _group.TargetHandler.SetTarget(null);
                    break;
                default:
                    _group.TargetHandler.SetTarget(null);
                    return TaskStatus.Running;
            }

            return TaskStatus.Running;
        }
        
        private bool AttackStructure(Structure structureTarget)
        {
            // Destroyed means a null reference or dead health; the caller then drops the target.
            if (IsStructureDestroyed(structureTarget))
            {
                return false;
            }

            switch (structureTarget)
            {
                case Building buildingTarget:
                    return AttackBuilding(buildingTarget);
                default:
                    return AttackNonBuilding(structureTarget);
            }
        }
        
        /// <summary>
        /// Runs one tick of a building attack and returns whether the building still stands. Every
        /// character first gets the same end point: the last found attack spot if this building was
        /// attacked before, otherwise the entrance closest to the group. Melee characters then swap
        /// in their own raycast attack spot and strike when able; ranged characters shoot or choose
        /// a firing spot.
        /// </summary>
        private bool AttackBuilding(Building b)
        {
            // points[i] below matches Characters[i]; one of the two loops adds exactly one point
            // per character before any indexing.
            List<Vector3> points = _group.Movement.GetEndPointsBuffer();
            
            bool move = true;

            Vector3 entrance = b.GetClosestEntrance(_group.Position);
            // Direction from the group toward the entrance, passed to every attack-point raycast
            // on this tick.
            Vector3 dir = entrance - _group.Position;

            if (_lastAttackedBuilding == b)
            {
                for (int i = 0; i < _group.Characters.Count; i++)
                {
                    points.Add(_lastAttackPoint);
                }
            }
            else
            {
                for (int i = 0; i < _group.Characters.Count; i++)
                {
                    points.Add(entrance);
                }
            }

            // One random direction is drawn per tick and shared by all ranged characters, so their
            // firing spots cluster on the same side of the building.
            Random random = _group.GetRandom();
            float2 direction = random.NextFloat2Direction();

            for (int i = 0; i < _group.Characters.Count; i++)
            {
                // Checked inside the loop because an earlier character's attack can destroy the
                // building mid-loop; the method then returns before the group is moved.
                if (IsStructureDestroyed(b))
                {
                    return false;
                }

                Character character = _group.Characters[i];
                
                character.FightModule.MarkAsEnemy(b);
                
                if (character.Weapon.IsMeleeWeapon())
                {
                    // A character already holding an attack point on this building keeps it,
                    // flattened to ground level for movement.
                    if (character.FightModule.BuildingAttackData.Building == b)
                    {
                        points[i] = character.FightModule.BuildingAttackData.Point.SetY(0f);
                    }
                    else
                    {
                        // Random.CreateFromIndex(i) gives each character the same seed on every
                        // tick, so its raycast is repeatable; the boolean flag alternates between
                        // even and odd character indices.
                        if (b.TryGetAttackPoint(character.Position, dir, Random.CreateFromIndex((uint)i),i % 2 == 0, out RaycastHit hit))
                        {
                            _lastAttackedBuilding = b;
                            _lastAttackPoint = hit.point.SetY(0f);
                            
                            // The stored direction is the flattened inverse of the hit normal,
                            // pointing into the wall; ClimbState faces along it when a climb
                            // starts.
                            character.FightModule.SetBuildingAttackData(b, hit.point, -hit.normal.SetY(0f));
                            points[i] = _lastAttackPoint;
                        }
                    }                    
                    
                    // When the stored data gives no attack this tick, a plain attack aimed at the
                    // entrance is tried instead.
                    if (!AttackBuildingData(character, b))
                    {
                        TryAttacking(character, b, entrance);
                    }
                }
                else
                {
                    // move takes the result of the most recent ranged character; melee characters
                    // leave it unchanged.
                    move = ShootAtStructure(character, b, points, i, direction);
                }
            }
            if (move)
            {
                _group.Movement.MoveTo(points);   
            }
        
            return !IsStructureDestroyed(b);
        }

        private bool IsStructureDestroyed(Structure structureTarget)
        {
            return structureTarget == null || structureTarget.Health.IsDead();
        }
        
        /// <summary>
        /// Attacks with the character's stored attack point when it belongs to this building. A
        /// climber whose point is more than 2 units above the terrain must have usable group end
        /// points and be within reach horizontally; it is then put into ClimbState, and only once
        /// climbed does it attack, subject to cooldown. Lower points are attacked directly through
        /// TryAttacking. Returns true only when an attack was issued.
        /// </summary>
        private bool AttackBuildingData(Character character, Building building)
        {
            Building attackBuilding = character.FightModule.BuildingAttackData.Building;
            if (attackBuilding != building)
            {
                return false;
            }

            Vector3 buildingAttackPoint = character.FightModule.BuildingAttackData.Point;
            // Example: a point at y 7 over terrain height 4 is 3 units up, so a climber takes the
            // climb branch; at y 5 it is 1 unit up and is attacked from the ground.
            if (character.Draft.CanClimb && buildingAttackPoint.y - Terrain.activeTerrain.SampleHeight(buildingAttackPoint) > 2)
            {
                if (character.Group.Movement.CanUseEndPoints == false)
                {
                    return false;
                }
                if (Vector3.Magnitude(character.Movement.Position.SetY(0f) - buildingAttackPoint.SetY(0f)) >
                    character.FightModule.GetCombatStats().Reach)
                {
                    return false;
                }
                
                ClimbState climbState = character.StateMachine.GetState<ClimbState>();
                
                // ClimbState is initialized and entered once; while the climb is under way the
                // method returns false, so the caller tries an attack at the entrance instead.
                if (!character.StateMachine.InState<ClimbState>())
                {
                    climbState.Initialize(buildingAttackPoint, Quaternion.LookRotation(character.FightModule.BuildingAttackData.Dir));
                    character.StateMachine.SetState<ClimbState>();
                }
                else if (climbState.Climbed)
                {
                    if (character.FightModule.IsAttackOnCooldown())
                    {
                        return false;
                    }
                    character.FightModule.Attack(attackBuilding, checkIfCanAttack: false);
                    return true;
                }
            }
            else
            {
                return TryAttacking(character, attackBuilding, buildingAttackPoint);
            }
            
            return false;
        }

        /// <summary>
        /// Attacks only when FightModule.CanAttack accepts the point, first turning the character
        /// toward it on the ground plane; a zero direction keeps the current rotation because
        /// LookRotation needs a non-zero vector.
        /// </summary>
        private bool TryAttacking(Character character, IAttackable attackable, Vector3 attackPoint)
        {
            if (!character.FightModule.CanAttack(attackPoint, true))
            {
                return false;
            }

            Vector3 dir = attackPoint - character.Position;
            dir.y = 0;
            if (dir != Vector3.zero)
            {
                character.transform.rotation = Quaternion.LookRotation(dir);
            }
            
            // checkIfCanAttack is false because CanAttack has just passed.
            character.FightModule.Attack(attackable, checkIfCanAttack: false);
            return true;
        }

        
        /// <summary>
        /// Handles structures other than buildings and returns whether the structure still stands.
        /// Each character gets an attack point from the structure; melee characters strike when no
        /// Building, Wall or Gate collider lies between them and that point, and ranged characters
        /// go through ShootAtStructure.
        /// </summary>
        private bool AttackNonBuilding(Structure structure)
        {
            List<Vector3> points = _group.Movement.GetEndPointsBuffer();
            
            bool move = true;
            Random random = _group.GetRandom();
            float2 direction = random.NextFloat2Direction();

            for (int i = 0; i < _group.Characters.Count; i++)
            {
                if (IsStructureDestroyed(structure))
                {
                    return false;
                }
                
                Character character = _group.Characters[i];
                
                character.FightModule.MarkAsEnemy(structure);
                points.Add(structure.GetAttackPoint(character.Position, character.FightModule.StructureAttackPoint));
                
                Vector3 targetPoint = points[i];
                if (character.Weapon.IsMeleeWeapon())
                {
                    // hit is true when the line is clear; a blocked melee character is sent to the
                    // first character's point instead and does not attack this tick.
                    bool hit = !Physics.Linecast(character.Position, targetPoint, out _, LayerMask.GetMask("Building", "Wall", "Gate"));
                    if (!hit)
                    {
                        targetPoint = points[0];
                    }

                    points[i] = targetPoint.SetY(0f);
                    if (hit && character.FightModule.CanAttack(targetPoint, true))
                    {
                        character.FightModule.Attack(structure, checkIfCanAttack: false);
                    }
                }
                else
                {
                    move = ShootAtStructure(character, structure, points, i, direction);    
                }
            }
            if (move)
            {
                _group.Movement.MoveTo(points);   
            }

            return !IsStructureDestroyed(structure);
        }

        /// <summary>
        /// Ranged step for one character. If its enemy is this structure and a shot is possible, it
        /// stops (the whole group stops too when it has a vehicle), its end point becomes its own
        /// position, and it fires. If no shot is possible and the attack is off cooldown, its end
        /// point becomes a new firing spot and true asks for a group move. Otherwise the end point
        /// stays as it was and false is returned.
        /// </summary>
        private bool ShootAtStructure(Character character, Structure structureTarget, List<Vector3> endPoints, int endPointIndex, float2 randomDirection)
        {
            bool move = false;
            if (IsStructureDestroyed(structureTarget))
            {
                return move;
            }

            // The target is moved to the Default layer for the duration of the shot check so it
            // does not block its own line of fire. Every path out afterwards restores its
            // original layer.
            int originalLayer = structureTarget.gameObject.layer;
            structureTarget.gameObject.layer = LayerMask.NameToLayer("Default");
            
            bool canShoot = character.FightModule.CanAttack(structureTarget.Position, true);
            if (character.FightModule.Enemy == structureTarget && canShoot)
            {
                character.Movement.StopMoving();
                if (_group.VehicleHandler != null)
                {
                    if (_group.VehicleHandler.HaveVehicle())
                    {
                        _group.Movement.StopMoving();
                    }
                }
                
                if (endPoints.Count > endPointIndex)
                {
                    endPoints[endPointIndex] = character.Movement.Position;
                }
                
                character.FightModule.Attack(structureTarget, checkIfCanAttack: false);
            }
            else if (canShoot == false && character.FightModule.IsAttackOnCooldown() == false)
            {
                Vector3 attackPosition = GetAttackPosition(character, structureTarget.Position, randomDirection);
                if (endPoints.Count > endPointIndex)
                {
                    endPoints[endPointIndex] = attackPosition;
                }
                move = true;
            }
            
            structureTarget.gameObject.layer = originalLayer;
            return move;
        }

        /// <summary>
        /// Returns whether the enemy group still has members. A group inside an enterable is
        /// approached by moving to that enterable, or dropped if this group cannot go there.
        /// Otherwise each character picks a random enemy, stops when in range with a clear shot,
        /// and attacks when able; the group moves to the collected points only if some character
        /// lacked range or line of fire, and stops otherwise.
        /// </summary>
        private bool AttackGroup(Group group)
        {
            if (group.IsEmpty())
            {
                return false;
            }
            if (group.IsInsideEnterable())
            {
                if (_group.CanGoToEnterable(group.Enterable) == false)
                {
                    return false;
                }
                _group.Movement.MoveTo(group.Enterable);
            }
            else
            {
                bool recalculatePosition = false;
                List<Vector3> points = _group.Movement.GetEndPointsBuffer();
                Random random = _group.GetRandom();
                for (int i = 0; i < _group.Characters.Count; i++)
                {
                    Character character = _group.Characters[i];
                    
                    if (group.IsEmpty())
                    {
                        return false;
                    }

                    // The generator is passed by ref, so each pick advances it and characters can
                    // choose different enemies.
                    Character target = group.Characters.GetReadOnlyRandom(ref random);

                    if (target == null)
                    {
                        return false;
                    }

                    // Example: with reach 2 a melee character's point lies 1.6 units from the
                    // chosen enemy; ranged characters aim at the enemy itself.
                    float2 offset = character.Weapon.IsMeleeWeapon()
                        ? character.GetRandom().NextFloat2Direction() * character.FightModule.GetCombatStats().Reach * .8f
                        : float2.zero;

                    points.Add(target.Position + new Vector3(offset.x, 0, offset.y));
                    
                    character.FightModule.MarkAsEnemy(target);
                    if (character.FightModule.IsInAttackRange(target.Position) && character.FightModule.CanShot(target.Position))
                    {
                        character.Movement.StopMoving();
                        if (_group.VehicleHandler != null)
                        {
                            if (_group.VehicleHandler.HaveVehicle())
                            {
                                _group.Movement.StopMoving();
                            }
                        }
                    }
                    else
                    {
                        recalculatePosition = true;
                    }
                    
                    // Enemies inside an enterable are never attacked directly from here.
                    if (target.IsInsideEnterable() == false && character.FightModule.CanAttack(target, true))
                    {
                        character.FightModule.Attack(target, checkIfCanAttack: false);
                    }
                }
                if (recalculatePosition)
                {
                    _group.Movement.MoveTo(points);
                }
                else
                {
                    _group.Movement.StopMoving();
                }
            }
            return !group.IsEmpty();
        }

        /// <summary>
        /// Tries spots around the target, each 80% of reach along the shared random direction plus
        /// up to 2 units of jitter, and accepts the first with no Building hit toward the target
        /// that lies inside the map bound; with reach 5 the base offset is 4 units. When the loop
        /// uses all six attempts, the target position is returned.
        /// </summary>
        private Vector3 GetAttackPosition(Character soldier, Vector3 targetPosition, float2 randomDirection)
        {
            Vector3 position = Vector3.zero;
            int attempts = 0;
            while (attempts < MaxFindPositionAttempts && position == Vector3.zero)
            {
                float2 offset = randomDirection * soldier.FightModule.GetCombatStats().Reach * .8f;
                Vector2 randomOffset = UnityEngine.Random.insideUnitCircle * 2f;
                Vector3 newPosition = targetPosition + new Vector3(offset.x, 0, offset.y) + new Vector3(randomOffset.x, 0, randomOffset.y);
                if (CanShoot(newPosition, targetPosition))
                {
                    if (MapEssentials.Map.RawBound.Contains(ToVector2XZ(newPosition)))
                    {
                        position = newPosition;
                    }
                }
                
                attempts++;
            }

            if (attempts == MaxFindPositionAttempts)
            {
                position = targetPosition;
            }

            return position;
        }

        /// <summary>
        /// Casts from the candidate spot toward the target over the distance plus 1 unit on the
        /// Building layer only; any collider among the up to five results counts as blocked.
        /// </summary>
        private bool CanShoot(Vector3 position, Vector3 target)
        {
            RaycastHit[] results = new RaycastHit[5];
            Vector3 dir = target - position;
            LayerMask attackMask = LayerMask.GetMask("Building");
            Physics.RaycastNonAlloc(position, dir, results, dir.magnitude + 1f, attackMask.value);
            bool result = true;
            foreach (RaycastHit raycastHit in results)
            {
                if (raycastHit.collider != null)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Priority 1 for an enemy group or a structure with Hp above 0; 0 for a character, a
        /// structure at 0 Hp or below, any other type, or no target.
        /// </summary>
        public override float GetPriority()
        {
            _group = (Group) GroupBehaviour.Value;
            ITargetable target = _group.TargetHandler.Target;
            if (target != null)
            {
                switch (target)
                {
                    case Group _:
                        return 1;
                    case Structure structureTarget:
                        return ShouldAttack(structureTarget) ? 1 : 0;
                    case Character _:
                        return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Utility is 1000 unless the target is a character, the one case AttackWorker scores 1000
        /// instead; a null target also gets 1000 here.
        /// </summary>
        public override float GetUtility()
        {
            _group = (Group) GroupBehaviour.Value;
            return _group.TargetHandler.Target is Character ? 0 : 1000;
        }

        private bool ShouldAttack(Structure structureTarget)
        {
            return structureTarget.Health.Hp > 0;
        }

        /// <summary>
        /// Drops y so a world position can be tested against the 2D map bound.
        /// </summary>
        public Vector2 ToVector2XZ(Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }
    }
}
