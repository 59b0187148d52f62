/*
 * Sends a group against another Group, choosing for each character the nearest living opponent. If
 * the target is inside an enterable, the group is sent there once. If the group has a vehicle, it
 * fires from the vehicle: it stops when anyone can shoot and otherwise drives to the target's
 * position. On foot, each character either shoots or gets a chase point or a formation point.
 * Target state, subscriptions and cancelling are inherited from AttackOrder.
 */
using System.Collections.Generic;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements.Paths;
using Serialization.Data.Orders;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Orders
{
    public class AttackGroupOrder : AttackOrder
    {
        public readonly Group Target;

        /// <summary>
        /// Makes sure MoveTo(Target.Enterable) is sent only once while the target stays inside. It
        /// is cleared when the target comes out, so a later entry sends a new move.
        /// </summary>
        private bool _enterableTargeted;

        private readonly List<Vector3> _characterPositionsInGroup = new List<Vector3>();
        
        public AttackGroupOrder(Group target) : base(target)
        {
            Target = target;
            _enterableTargeted = false;
        }

        public override void Execute()
        {
            if (Target.IsInsideEnterable())
            {
                if (!_enterableTargeted)
                {
                    Group.Movement.MoveTo(Target.Enterable);
                    _enterableTargeted = true;
                }
                
                return;
            }

            // Reset here so that if the target enters an enterable again, the group is sent after
            // it again.
            _enterableTargeted = false;

            if (Group.VehicleHandler.HaveVehicle())
            {
                AttackEnemyFromVehicle();
                return;
            }
            
            AttackEnemy();
        }

        private void AttackEnemyFromVehicle()
        {
            var evenOnePointToMove = true;
            
            for (var i = 0; i < Group.Characters.Count; i++)
            {
                var character = Group.Characters[i];

                // Checked on every pass because an attack earlier in the loop can empty the
                // target. The method then returns without moving or stopping the group.
                if (Target.IsNull() || Target.IsEmpty())
                {
                    return;
                }
                
                // Every character looks up its own closest opponent, so members of one group can
                // fire at different targets.
                var opponent = Target.Characters.GetClosest(character.Position);

                character.FightModule.MarkAsEnemy(opponent);

                if (opponent == null || !CanAttackNearestOpponent(character))
                {
                    continue;
                }
                
                character.FightModule.Attack(character.FightModule.Enemy);

                // In this method the flag stays true only while nobody has fired. For example,
                // with three characters and none able to shoot, the group drives to
                // Target.Position. If one character shoots, the whole group stops.
                evenOnePointToMove = false;

                if (Target == null || Target.IsEmpty())
                {
                    return;
                }
            }

            if (evenOnePointToMove)
            {
                Group.PathDrawer.SetLineType(LineType.Attack);
                Group.Movement.MoveTo(Target.Position);
            }
            else
            {
                Group.StopMoving();
            }
        }

        /// <summary>
        /// Builds one move point per character and sends them in a single group move. The move is
        /// skipped if a character firing from inside an enterable cleared the flag, or if the
        /// target empties partway through.
        /// </summary>
        private void AttackEnemy()
        {
            var pointsToMoveInGroup = Group.Movement.GetEndPointsBuffer();

            var evenOnePointToMove = true;
            
            _characterPositionsInGroup.Clear();
            // Formation slots are taken around the first character and matched to characters by
            // index i.
            Group.Movement.FindCharactersPoints(Group.Characters[0].Position, _characterPositionsInGroup);

            for (var i = 0; i < Group.Characters.Count; i++)
            {
                var character = Group.Characters[i];

                if (Target.IsNull() || Target.IsEmpty())
                {
                    return;
                }
                
                var opponent = Target.Characters.GetClosest(character.Position);
            
                character.FightModule.MarkAsEnemy(opponent);

                if (opponent == null)
                {
                    continue;
                }
                
                if (CanAttackNearestOpponent(character))
                {
                    character.FightModule.Attack(character.FightModule.Enemy);

                    // A shooter inside an enterable cancels the whole group move. A shooter
                    // outside stops only itself and adds its own position as its point.
                    if (character.IsInsideEnterable())
                    {
                        evenOnePointToMove = false;
                    }
                    else
                    {
                        character.Movement.StopMoving();
                    }

                    pointsToMoveInGroup.Add(character.Position);
                    continue;
                }
                
                // A character with no shot either chases its enemy or takes its formation slot, as
                // in AttackCharacterOrder.
                pointsToMoveInGroup.Add(character.FightModule.ShouldMoveToEnemy()
                    ? character.FightModule.Enemy.Position
                    : _characterPositionsInGroup[i]);
            }

            if (evenOnePointToMove)
            {
                Group.Movement.MoveTo(pointsToMoveInGroup);
            }
        }

        /// <summary>
        /// Reads FightModule.Enemy, so it has to be called after MarkAsEnemy has set that enemy.
        /// Both the range test and the line-of-shot test must pass.
        /// </summary>
        private bool CanAttackNearestOpponent(Character character)
        {
            return character.FightModule.IsEnemyInAttackRange() &&
                   character.FightModule.CanShot(character.FightModule.Enemy.Position);
        }

        public override OrderSerializedData GetSerializedData()
        {
            return new AttackGroupOrderSerializedData(this);
        }
    }
}
