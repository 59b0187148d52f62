/*
 * Runs one character's attacks. It tracks the current enemy, checks cooldown, range, line of fire
 * and vehicle or building state, then rolls for a hit and applies damage. Attack and VirtualAttack
 * both mark the opponent and pass into OnAttackedEnemy. That method works out the hit chance, lets
 * a shielded character absorb the blow, subtracts hit points, grants kill experience, restarts a
 * randomized cooldown and spends ammo. The enemy reference clears itself when the enemy's Health
 * reports death or the group's target changes.
 */
using System;
using Gameplay.Units.Combat;
using Gameplay.Units.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;
using Time = Controllers.Time.TimeController;

namespace Gameplay.Units.Characters
{
    public class CharacterFightHandler
    {
        /// <summary>
        /// Set only through MarkAsEnemy and cleared only through UnmarkEnemy, which keep the
        /// OnDeath subscription paired with the reference.
        /// </summary>
        public IAttackable Enemy { get; private set; }

        public event Action<IAttackable> OnAtackEnemy;
        public event Action<IAttackable> OnAtackProtectedByGears;

        /// <summary>
        /// A single instance is reused. SetBuildingAttackData overwrites its fields instead of
        /// replacing it.
        /// </summary>
        public readonly BuildingAttackData BuildingAttackData = new BuildingAttackData();
        public Vector3 StructureAttackPoint;
        
        /// <summary>
        /// Cooldown jitter of plus or minus 15 percent. For example, a 10 second cooldown becomes a
        /// random value between 8.5 and 11.5.
        /// </summary>
        private const float RandomPercentOfCooldown = 0.15f;

        private readonly Virtual.ICharacter _character;

        [Inject] private CharactersConfig _charactersConfig;

        private float _attackCooldown;
        /// <summary>
        /// True for 5 gameplay seconds after a landed hit. The GameplayTime &gt; 5 check stops the
        /// starting value of 0 for _lastHitTime from counting as a recent hit early in the game.
        /// </summary>
        public bool AttackDynamicStatus => TimeSinceLastHit() <= 5 && Time.GameplayTime > 5f;

        private float _lastTimeAttacked;
        private float _lastHitTime;

        public CharacterFightHandler(Virtual.ICharacter character, CharactersConfig config)
        {
            _character = character;
            _charactersConfig = config;
        }


        public CombatStats GetCombatStats()
        {
            return _character.Weapon.Stats;
        }

        /// <summary>
        /// Checks only the cooldown. There are no range, raycast, vehicle or building checks, and
        /// the hit chance is measured at the attacker's own position.
        /// </summary>
        public bool VirtualAttack(IAttackable opponent)
        {
            MarkAsEnemy(opponent);

            if (IsAttackOnCooldown())
                return false;

            OnAttackedEnemy(opponent, false);
            return true;
        }

        /// <summary>
        /// The checks run in order: game speed, driver status, same building, then cooldown, range
        /// and line of fire. The opponent is marked as the enemy even when the attack is refused.
        /// </summary>
        public bool Attack(
            IAttackable opponent,
            bool raycast = true,
            bool checkIfCanAttack = true,
            bool allowAttackingOpponentInSameBuilding = false,
            bool checkRange = true
        )
        {
            MarkAsEnemy(opponent);

            // Attacks are refused while the game is paused or stopped.
            if (Time.SpeedMultiplier <= 0)
                return false;

            if (!CanPerformAttack())
                return false;

            if (!allowAttackingOpponentInSameBuilding && AreInSameEnterable())
                return false;

            // Checks against Enemy, which MarkAsEnemy has just set to the opponent.
            if (checkIfCanAttack && !CanAttack(Enemy, raycast, checkRange))
                return false;

            OnAttackedEnemy(opponent, true);
            return true;
        }

        public float TimeSinceLastAttack()
        {
            return Time.GameplayTime - _lastTimeAttacked;
        }

        private float TimeSinceLastHit()
        {
            return Time.GameplayTime - _lastHitTime;
        }

        private bool CanPerformAttack()
        {
            // A character driving a vehicle cannot attack. Passengers and characters on foot can.
            return _character is not Character { VehicleModule: { IsDriver: true } };
        }

        private bool AreInSameEnterable()
        {
            if (_character is Character character && Enemy is Character enemyCharacter)
            {
                return enemyCharacter.IsInsideEnterable()
                       && character.IsInsideEnterable()
                       && character.AreInSameBuilding(enemyCharacter);
            }

            return false;
        }

        private void OnAttackedEnemy(IAttackable opponent, bool measureDistance)
        {
            if (_character is Character charAsChar && charAsChar.Enterable is Buildings.Building building)
                building.FightOccuredInside();

            // Without measureDistance, the attacker's own position is passed, so the chance is
            // calculated at zero distance.
            var chanceToAttack = GetChanceToAttack(measureDistance ? opponent.Position : _character.Position);
            chanceToAttack = DecreaseChanceIfSpecificGroup(chanceToAttack, opponent);

            // Random.value lies between 0 and 1. A chance of 0.7 hits whenever the roll is at or
            // below 0.7.
            var hit = chanceToAttack >= Random.value;
            LogPrinter.PrintLog($"{_character.name} attack {opponent.name} - chanceToHit : {chanceToAttack} - hit : {hit}");

            var shield = false;

            // If the target's gear can protect it from this weapon, a hit's damage goes to Protect
            // and the hit-point branch below is skipped.
            if (opponent is Virtual.ICharacter targetCharacter)
            {
                shield = targetCharacter.CanProtectFrom(_character.Weapon);
                if (hit & shield)
                {
                    var damage = GetDamage(opponent);
                    targetCharacter.Protect(damage);
                }
            }

            if (hit && !shield)
            {
                var dmg = GetDamage(opponent);
                dmg = DecreaseDamageIfSpecificGroup(dmg, opponent);
                opponent.SubtractHp(dmg, SubtractionHpReason.Enemy, _character.Weapon.canHitFortifiedTarget);

                // Kill experience is granted when the opponent is dead after this hit.
                if (opponent.IsDead())
                {
                    if (_character.CharacterExperience != null)
                        _character.CharacterExperience.AddExperienceForKill(opponent.ExperienceForKill);
                }

                _lastHitTime = Time.GameplayTime;
            }

            // Blood and the retaliation notice apply only to Character opponents that survived.
            // There is no blood on a miss or in water.
            if (!opponent.IsDead())
            {
                if (opponent is Character opponentAsCharacter)
                {
                    if (hit && !opponentAsCharacter.IsInWater())
                        opponentAsCharacter.View.BloodEffect.PlayBloodSplash();

                    opponentAsCharacter.OnAttackedByEnemy(_character);
                }
            }           

            // The timestamp, cooldown, event and ammo use happen on misses and shielded hits too.
            _lastTimeAttacked = Time.GameplayTime;
            ResetAttackCooldown();
            OnAtackEnemy?.Invoke(opponent);
            TryRemoveAmmo();
        }

        private float GetDamage(IAttackable opponent)
        {
            // For example, 20 weapon damage with a draft modifier of 1.5 gives 30, and an in-water
            // modifier of 0.5 brings it to 15.
            var damage = GetCombatStats().GetDamage(opponent) * _character.Draft.characterStats.DamageModifer;

            if (_character is Character characterAsChar && characterAsChar.IsInWater())
                damage *= _character.Draft.InWaterDmgModifer;

            return damage;
        }

        private void TryRemoveAmmo()
        {
            if (_character is Character characterAsChar && !characterAsChar.Draft.UnlimitedAmmo)
                characterAsChar.ItemsContainer.TryRemoveAmmo(_character.Weapon);
        }

        /// <summary>
        /// A null enemy is ignored. The same enemy returns early, so OnDeath is not subscribed
        /// twice. Otherwise the previous enemy is unsubscribed first.
        /// </summary>
        public void MarkAsEnemy(IAttackable enemy)
        {
            if (enemy.IsNull())
                return;

            if (Enemy == enemy)
                return;

            UnmarkEnemy();
            Enemy = enemy;

            if (Enemy.Health != null)
                Enemy.Health.OnDeath += OnEnemyDied;
        }

        private void OnEnemyDied()
        {
            UnmarkEnemy();
        }

        /// <summary>
        /// Any change of the group's target drops the personal enemy.
        /// </summary>
        private void OnGroupTargetChanged(IGroup group)
        {
            UnmarkEnemy();
        }

        public void UnmarkEnemy()
        {
            if (HaveEnemy() == false)
                return;

            if (Enemy.Health != null)
                Enemy.Health.OnDeath -= OnEnemyDied;

            Enemy = null;
        }

        private void ResetAttackCooldown()
        {
            var combatCooldown = GetCombatStats().AttackCooldownGts;
            var range = combatCooldown * RandomPercentOfCooldown;
            _attackCooldown = combatCooldown + Random.Range(-range, range);
        }

        public bool CanAttack(IAttackable enemy, bool raycast, bool checkRange = true)
        {
            // A melee attacker inside a building cannot reach a character who is outside.
            if (_character.IsInsideEnterable())
            {
                if (enemy is Character enemyAsCharacter &&
                    !enemyAsCharacter.IsInsideEnterable() &&
                    _character.Weapon.IsMeleeWeapon())
                {
                    return false;
                }
            }

            return CanAttack(enemy.Position, raycast, checkRange);
        }

        public bool CanAttack(Vector3 position, bool raycast, bool checkRange = true)
        {
            var isAttackNotOnCooldown = !IsAttackOnCooldown();
            var isInAttackRange = IsInAttackRange(position);

            // With checkRange false, only the cooldown gates the attack.
            var canAttack = checkRange ? isAttackNotOnCooldown && isInAttackRange : isAttackNotOnCooldown;

            if (!raycast)
                return canAttack;

            return canAttack && CanShot(position);
        }

        public bool IsAttackOnCooldown()
        {
            // The cooldown is still running while the time since the last attack is below the
            // randomized cooldown.
            return _attackCooldown - TimeSinceLastAttack() > 0f;
        }

        public bool CanShot(Vector3 position)
        {
            // Only Character instances have a raycaster. Any other attacker is treated as having a
            // clear shot.
            return _character is not Character character || character.ShotRaycaster.CanShot(position);
        }

        public float GetChanceToAttack(Vector3 position)
        {
            return GetChanceToAttack(position, GetCombatStats());
        }

        /// <summary>
        /// The experience multipliers default to 1 when the character has no experience tracker.
        /// </summary>
        public float GetChanceToAttack(Vector3 position, CombatStats combatStats)
        {
            var closeRangeModifier = 1f;
            var minHitChanceModifier = 1f;

            if (_character.CharacterExperience != null)
            {
                var characterModifiers = _character.CharacterExperience.GetCurrentCharacterModifiers();
                closeRangeModifier = characterModifiers.closeRangeMultiplier;
                minHitChanceModifier = characterModifiers.minHitChanceMultiplier;
            }

            return combatStats.GetChanceToHit(_character.Position, position, closeRangeModifier, 
                       minHitChanceModifier) * GetAccuracyModifer();
        }

        private float DecreaseChanceIfSpecificGroup(float chanceToAttack, IAttackable opponent)
        {
            if (opponent is Virtual.ICharacter opponentAsChar && _character.Draft.CharacterAccuracyDecreaseValues != null)
            {
                foreach (var enemy in _character.Draft.CharacterAccuracyDecreaseValues)
                {
                    if (enemy.Type == opponentAsChar.Draft.Type)
                        return chanceToAttack * enemy.AccuracyDecreaseValue;
                }
            }

            return chanceToAttack;
        }

        private float DecreaseDamageIfSpecificGroup(float damage, IAttackable opponent)
        {
            if (opponent is ITargetable opponentAsTargetable && _character.Draft.CharacterDamageDecreaseValues != null)
            {
                foreach (var enemy in _character.Draft.CharacterDamageDecreaseValues)
                {
                    if (enemy.Type == opponentAsTargetable.TargetType)
                        return damage * enemy.DamageDecreaseValue;
                }
            }

            return damage;
        }

        public float GetAccuracyModifer()
        {
            // In a vehicle, accuracy is scaled by the config value. For example, 1.2 × 0.5 gives
            // 0.6.
            if (_character is Character character && character.VehicleModule.IsInVehicle())
            {
                return _character.Draft.characterStats.AccuracyModifier *
                       _charactersConfig.chanceToHitModifierWhenInVehicle;
            }

            return _character.Draft.characterStats.AccuracyModifier;
        }

        public bool IsEnemyInAttackRange()
        {
            return HaveEnemy() && IsInAttackRange(Enemy.Position);
        }

        public bool IsInAttackRange(Vector3 position)
        {
            return IsInAttackRange(position, GetCombatStats().Reach);
        }

        /// <summary>
        /// Horizontal distance only, measured from the shot raycaster for Characters, with a strict
        /// comparison. For example, dx 3 and dz 4 with reach 5 gives 5 &lt; 5, which is false.
        /// </summary>
        public bool IsInAttackRange(Vector3 position, float reach)
        {
            var characterPosition = _character.Position;
            if (_character is Character c)
                characterPosition = c.ShotRaycaster.transform.position;

            return (characterPosition - position).SetY(0f).magnitude < reach;
        }

        public bool HaveEnemy()
        {
            return Enemy.IsNull() == false;
        }

        /// <summary>
        /// Relies on _character.IGroup still holding the old group, so the old group's subscription
        /// can be removed before the new one is added.
        /// </summary>
        public void AssignGroup(IGroup group)
        {
            if (_character.IGroup.IsNull() == false)
                _character.IGroup.TargetHandler.OnTargetChanged -= OnGroupTargetChanged;

            if (group != null)
                group.TargetHandler.OnTargetChanged += OnGroupTargetChanged;
        }

        public void OnCharacterDeath()
        {
            if (_character.IGroup.IsNull() == false)
                _character.IGroup.TargetHandler.OnTargetChanged -= OnGroupTargetChanged;
        }

        /// <summary>
        /// The group's first character serves as the leader. If the leader is beyond FightRange the
        /// character advances. If the leader is within FightRange but beyond five times reach, it
        /// holds position. Otherwise it advances only while separation is below half the radius
        /// times the group size, for example 2 × 0.5 × 4 = 4.
        /// </summary>
        public bool ShouldMoveToEnemy()
        {
            if (_character is not Character character)
                return true;

            if (character.Group == null)
                return true;

            var group = character.Group;
            var distanceFromGroupLeader = (group.Characters[0].Position - _character.FightModule.Enemy.Position).magnitude;

            if (distanceFromGroupLeader > group.FightRange)
                return true;

            if (distanceFromGroupLeader > _character.FightModule.GetCombatStats().Reach * 5)
                return false;

            return group.SeparationBetweenCharacter < group.Radius * 0.5f * group.Characters.Count;
        }
        
        public void SetBuildingAttackData(Buildings.Building building, Vector3 p, Vector3 d)
        {
            BuildingAttackData
                .Building = building;
            BuildingAttackData.Point = p;
            BuildingAttackData.Dir = d;
        }
    }
}
