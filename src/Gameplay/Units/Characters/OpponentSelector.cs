/*
 * Picks which enemy character to shoot from the nearest enemy group, keeping the current pick
 * until it becomes invalid. A pick is refreshed when it is missing, dead, out of range, blocked
 * from a shot or inside a building. The closest group member within attack range then replaces it.
 */
using System;
using Gameplay.Units.Interfaces;
using JetBrains.Annotations;
using Utilities.Extensions;
using Debug = UnityEngine.Debug;

namespace Gameplay.Units.Characters
{
    public class OpponentSelector
    {

        private Virtual.ICharacter _targetCharacter;
        private readonly Character _character;
        private readonly Func<Virtual.ICharacter, bool> _isInAttackRangeCondition;

        public OpponentSelector(Character character)
        {
            _character = character;
            // The range check is cached as a delegate once, so each SelectTarget call does not
            // create a new one.
            _isInAttackRangeCondition = IsEnemyInAttackRange;
        }

        [CanBeNull]
        public Virtual.ICharacter SelectTarget(IGroup nearestEnemy)
        {
            // A group that is inside a building gives no target, and the cached pick is left
            // unchanged.
            if (nearestEnemy == null || nearestEnemy.IsInsideEnterable())
                return null;

            if (ShouldRefreshTarget())
                _targetCharacter = nearestEnemy.ICharacters.GetClosest(_character.Position, _isInAttackRangeCondition);

            return _targetCharacter;
        }

        private bool ShouldRefreshTarget()
        {
            return _targetCharacter.IsNull()
                   || _targetCharacter.IsDead()
                   || !IsEnemyInAttackRange(_targetCharacter)
                   || !_character.FightModule.CanShot(_targetCharacter.Position)
                   || _targetCharacter.IsInsideEnterable();
        }

        private bool IsEnemyInAttackRange(Virtual.ICharacter character)
        {
            return _character.FightModule.IsInAttackRange(character.Position);
        }
    }
}
