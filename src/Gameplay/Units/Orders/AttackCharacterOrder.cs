/*
 * Keeps a group attacking one character until that character is null or dead. On each Execute
 * every member marks the worker as its enemy, then either shoots and holds its position, or gets a
 * move point: the enemy's position or its own formation slot. All the points go to group movement
 * together. If the worker is inside a building, the group heads for that enterable instead. A
 * pooled list is taken in the constructor and handed back to the pool in Cancel.
 */
using System.Collections.Generic;
using Gameplay.Units.Characters;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Orders
{
    public class AttackCharacterOrder : Order
    {
        public Character Worker => _worker;
        
        private readonly Character _worker;
        
        private readonly List<Vector3> _characterPositionsInGroup;

        public AttackCharacterOrder(Character worker)
        {
            _worker = worker;
            // The list comes from a shared pool and is despawned in Cancel, so the order must not
            // run Execute after Cancel.
            _characterPositionsInGroup = ListPool<Vector3>.Instance.Spawn();
        }

        public override OrderState GetState()
        {
            // The null check comes first so IsDead is never called on a missing worker.
            if (_worker == null || _worker.IsDead())
            {
                return OrderState.Completed;
            }

            return OrderState.Running;
        }

        public override Order StartOrder()
        {
            return null;
        }

        public override void Execute()
        {
            if (_worker.IsInsideBuilding())
            {
                Group.Movement.MoveTo(_worker.Enterable);
                return;
            }

            // The buffer gets exactly one point per character in loop order, so the point at index
            // i belongs to Group.Characters[i].
            var pointsToMoveInGroup = Group.Movement.GetEndPointsBuffer();
            _characterPositionsInGroup.Clear();
            // Formation slots are computed around the first character's position, which needs a
            // group with at least one character. The slots are read by the same index i as the
            // characters.
            Group.Movement.FindCharactersPoints(Group.Characters[0].Position, _characterPositionsInGroup);

            for (var i = 0; i < Group.Characters.Count; i++)
            {
                var character = Group.Characters[i];

                character.FightModule.MarkAsEnemy(_worker);

                // The range test and the line-of-shot test must both pass before a character
                // fires. Otherwise it moves.
                if (character.FightModule.IsEnemyInAttackRange() &&
                    character.FightModule.CanShot(character.FightModule.Enemy.Position))
                {
                    character.FightModule.Attack(character.FightModule.Enemy);
                    character.Movement.StopMoving();
                    
                    // A shooter adds its own position, so the group move keeps it in place and the
                    // buffer stays one entry per character.
                    pointsToMoveInGroup.Add(character.Position);
                }
                else
                {
                    // A character out of range or without a shot chases the enemy when its fight
                    // module says so. Otherwise it takes its formation slot.
                    pointsToMoveInGroup.Add(character.FightModule.ShouldMoveToEnemy()
                        ? character.FightModule.Enemy.Position
                        : _characterPositionsInGroup[i]);
                }
            }

            Group.Movement.MoveTo(pointsToMoveInGroup);
        }

        public override void Cancel()
        {
            Group.StopMoving();
            ListPool<Vector3>.Instance.Despawn(_characterPositionsInGroup);
            base.Cancel();
        }

        public override Serialization.Data.Orders.OrderSerializedData GetSerializedData()
        {
            return null;
        }

        public override Vector3 GetTargetPosition()
        {
            return _worker.Position;
        }
    }
}
