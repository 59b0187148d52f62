/*
 * Runs one character's combat. It keeps the current enemy, decides whether an attack may happen,
 * rolls the hit and applies damage, then drives cooldown, animation, tracer, shot sound and ammo
 * use. Attack with an opponent first marks it as the enemy, then checks game speed, driving, the
 * same-building rule and optionally cooldown, range and line of fire before OnAttackedEnemy
 * resolves the shot. CustomUpdate must be ticked to count down the cooldown and the attack status
 * timer in gameplay time. The enemy's death and the group's OnEnemyChanged both clear the enemy,
 * and AssignGroup must run before the character's Group changes so the old group is unsubscribed.
 */
using System;
using Controllers;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.GameResources;
using Gameplay.Units.Combat;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Characters
{
    public class CharacterFightModule : MonoBehaviour, IUpdatable
    {
        public IAttackable Enemy { get; private set; }

        [SerializeField] private Character _character;
        [SerializeField] private GunFireEffect gunFireEffect;
        [SerializeField] private Transform fireEffectPoint;
        /// <summary>
        /// Recorded when the enemy is marked and not updated afterwards, even if the enemy moves.
        /// </summary>
        public Vector3 EnemyAttackPoint { get; private set; }

        private float _currentAttackCooldown;
        private float _attackStatusTimer;
        /// <summary>
        /// The cooldown varies by plus or minus 15 percent: a base of 2 gives a value between 1.7
        /// and 2.3.
        /// </summary>
        private const float RandomPercentOfCooldown = 0.15f;
        /// <summary>
        /// A hit keeps AttackDynamicStatus true for this many seconds of gameplay time.
        /// </summary>
        private const float AttackSecondsToSet = 5f;

        public bool AttackDynamicStatus => _attackStatusTimer > 0;

        [Inject] private BulletTracerController _bulletTracerController;

        /// <summary>
        /// In water, or with ammunition at zero or below, the default weapon is used, and stats,
        /// cooldown, animation and tracer follow that weapon.
        /// </summary>
        public Weapon Weapon
        {
            get
            {
                if (_character.IsInWater() || _character.ItemsContainer.AmmunitionHandler.Ammunition.Quantity <= 0)
                    return _character.ItemsContainer.WeaponHandler.DefaultWeapon;

                return _character.ItemsContainer.WeaponHandler.Weapon;
            }
        }

        public void CustomUpdate()
        {
            ReduceAttackCooldown();
            ReduceDynamicAttackStatusTimer();
        }

        private void ReduceDynamicAttackStatusTimer()
        {
            if (_attackStatusTimer > 0)
                _attackStatusTimer -= TimeController.GameplayDeltaTime;
        }

        public bool Attack()
        {
            if (HaveEnemy() == false)
                return false;

            // Attacks the stored enemy; with no enemy nothing happens and false is returned.
            return Attack(Enemy);
        }

        public CombatStats GetCombatStats()
        {
            return Weapon.Stats;
        }

        public bool Attack(IAttackable opponent, bool raycast = true, bool checkIfCanAttack = true,
            bool allowAttackingOpponentInSameBuilding = false)
        {
            // Marking comes before every check, so even a refused attack switches Enemy to this
            // opponent.
            MarkAsEnemy(opponent);

            // A speed multiplier of zero or less, such as a paused game, blocks all attacks.
            if (TimeController.SpeedMultiplier <= 0)
                return false;

            if (_character.VehicleModule.IsDriver)
                return false;

            if (allowAttackingOpponentInSameBuilding == false)
            {
                // Two characters inside the same building cannot fight each other unless the
                // caller allows it.
                if (opponent is Character opponentCharacter
                    && opponentCharacter.IsInsideEnterable()
                    && _character.IsInsideEnterable()
                    && _character.AreInSameBuilding(opponentCharacter))
                {
                    return false;
                }
            }

            // Enemy equals opponent here because of the marking above.
            if (checkIfCanAttack == true && CanAttack(Enemy, raycast) == false)
                return false;

            OnAttackedEnemy(opponent);

            return true;
        }

        private void OnAttackedEnemy(IAttackable opponent)
        {
            if (_character.Enterable is Building building)
            {
                building.FightOccuredInside();
            }

            bool isAttackHit = false;
            // The hit roll compares hit chance with Random.value in the 0 to 1 range: a chance of
            // 0.6 against a roll of 0.42 hits.
            if (GetChanceToAttack(opponent.Position) >= UnityEngine.Random.value)
            {
                isAttackHit = true;
                // Damage is the weapon's damage against this opponent times the character's
                // modifier, so 10 with a modifier of 1.2 deals 12.
                opponent.SubtractHp(GetCombatStats().GetDamage(opponent) * _character.Stats.DamageModifer, DeathReason.Enemy);

                if (opponent.IsDead() == true && _character.CharacterExperience != null)
                    _character.CharacterExperience.AddExperienceForKill();

                _attackStatusTimer = AttackSecondsToSet;
            }

            // Only a living Character opponent reacts; blood shows only on a hit and not in water.
            if (opponent.IsDead() == false)
            {
                if (opponent is Character opponentCharacter)
                {
                    if (isAttackHit == true && opponentCharacter.IsInWater() == false)
                        opponentCharacter.View.BloodEffect.PlayBloodSplash();

                    opponentCharacter.OnAttackedByEnemy(_character);
                }
            }

            // These steps run for misses as well as hits.
            ResetAttackCooldown();
            StartAttackAnimation();
            PlayBulletTrace(opponent);
            if (_character.Group != null)
                _character.Group.AudioChatter.PlayShotFiredClip(Weapon.ResourceType);

            // Ammo is taken last, so the tracer and muzzle flash checks still see the round being
            // fired.
            _character.ItemsContainer.TryRemoveAmmo(Weapon);
        }

        public void StartAttackAnimation()
        {
            var resource = Weapon.ResourceType;
            _character.AnimationController.Attack(resource);
            
            PlayGunfireAnimation();
        }

        private void PlayGunfireAnimation()
        {
            if (Weapon.IsMeleeWeapon())
                return;
            if (_character.ItemsContainer.HasAmmo() == false)
                return;

            // When this object is inactive in the hierarchy, the group's effect plays instead,
            // which needs a non-null Group.
            if (!gameObject.activeInHierarchy)
            {
                _character.Group.GunFireEffect.StartAnimation();
                return;
            }
            
            gunFireEffect.StartAnimation();
        }

        private void PlayBulletTrace(IAttackable opponent)
        {
            if (Weapon.IsMeleeWeapon())
                return;
            
            if (_character.ItemsContainer.HasAmmo() == false)
            {
                return;
            }
            
            // Starts at fireEffectPoint, or the own transform if none is set; inside a building
            // the shot raycaster's position is used instead.
            var startPosition = fireEffectPoint != null ? fireEffectPoint.position : gameObject.transform.position;
            if (_character.IsInsideBuilding())
            {
                startPosition = _character.ShotRaycaster.transform.position;
            } 
            
            _bulletTracerController.ShowTrace(startPosition, opponent.Position, false);
        }
        
        public void MarkAsEnemy(IAttackable enemy)
        {
            MarkAsEnemy(enemy, enemy.Position);
        }

        public void MarkAsEnemy(IAttackable enemy, Vector3 attackPoint)
        {
            // Marking the same enemy again is ignored, so the death handler is never subscribed
            // twice.
            if (Enemy == enemy)
                return;

            // The old enemy is unmarked first so its death handler is removed before the new one
            // is added.
            UnmarkEnemy();

            this.Enemy = enemy;
            EnemyAttackPoint = attackPoint;
            // An enemy without Health is never cleared by death and stays until unmarked
            // elsewhere.
            if (Enemy.Health != null)
                Enemy.Health.OnDeath += OnEnemyDied;
        }

        private void OnEnemyDied()
        {
            UnmarkEnemy();
        }

        private void OnGroupEnemyChanged(Group group)
        {
            UnmarkEnemy();
        }

        public void UnmarkEnemy()
        {
            if (HaveEnemy() == false)
                return;
            if (Enemy.Health != null)
                Enemy.Health.OnDeath -= OnEnemyDied;

            this.Enemy = null;
        }

        public virtual bool MoveToEnemy()
        {
            if (HaveEnemy() == false)
                return false;

            // An enemy inside an enterable is approached by the whole group moving to that
            // enterable; otherwise only this character walks to the enemy's position.
            if (Enemy is Character enemyCharacter && enemyCharacter.IsInsideEnterable() && _character.Group != null)
                _character.Group.Movement.MoveTo(enemyCharacter.Enterable);
            else
                _character.Movement.MoveTo(Enemy.Position);

            return true;
        }

        public virtual void ResetAttackCooldown()
        {
            // With a base cooldown of 2, the range is 0.3, giving a cooldown from 1.7 to 2.3.
            var cooldown = GetCombatStats().AttackCooldownGts;
            var randomRange = cooldown * RandomPercentOfCooldown;
            this._currentAttackCooldown = cooldown + UnityEngine.Random.Range(-randomRange, randomRange);
        }

        public bool CanAttack(IAttackable enemy, bool raycast)
        {
            // A melee weapon cannot reach from inside an enterable to a character standing
            // outside.
            if (_character.IsInsideEnterable())
            {
                if (enemy is Character enemyCharacter
                    && enemyCharacter.IsInsideEnterable() == false
                    && Weapon.IsMeleeWeapon())
                    return false;
            }

            return CanAttack(enemy.Position, raycast);
        }

        public bool CanAttack(Vector3 position, bool raycast)
        {
            // Range and cooldown alone decide when raycast is false; otherwise a clear shot is
            // also required.
            var canAttackWithoutRaycast = IsAttackOnCooldown() == false && IsInAttackRange(position);

            if (raycast == false)
                return canAttackWithoutRaycast;

            return canAttackWithoutRaycast && CanShot(position);
        }

        public bool IsAttackOnCooldown()
        {
            return _currentAttackCooldown > 0 == true;
        }

        public bool CanShot(Vector3 position)
        {
            // A character without a shot raycaster can always shoot.
            return _character.ShotRaycaster == null || _character.ShotRaycaster.CanShot(position);
        }

        public float GetChanceToAttack(Vector3 position)
        {
            // With experience, its range modifiers are used and the accuracy modifier is not
            // applied; without it the base chance is scaled by accuracy.
            if (_character.CharacterExperience != null)
            {
                var modifers = _character.CharacterExperience.GetCurrentCharacterModifiers();
                return GetCombatStats().GetChanceToHit(_character.Position, position, modifers.closeRangeMultiplier,
                    modifers.minHitChanceMultiplier);
            }

            return GetCombatStats().GetChanceToHit(_character.Position, position, 1f, 1f) * _character.Stats.AccuracyModifier;
        }

        private void ReduceAttackCooldown()
        {
            // There is no floor; the value keeps falling below zero, and only a positive value
            // counts as cooldown.
            _currentAttackCooldown -= TimeController.GameplayDeltaTime;
        }

        public bool IsAttacked()
        {
            // Attacked means an attacker is recorded and the character is within that attacker's
            // weapon reach.
            return _character.AttackedBy != null
                   && _character.AttackedBy.FightModule.IsInAttackRange(_character.Movement.Position);
        }

        public bool IsEnemyInAttackRange()
        {
            return HaveEnemy() && IsInAttackRange(Enemy.Position);
        }

        public bool IsInAttackRange(Vector3 position)
        {
            return IsInAttackRange(position, this.GetCombatStats().Reach);
        }

        public bool IsInAttackRange(Vector3 position, float reach)
        {
            // The comparison is strict, so a target exactly at reach is out of range.
            return Vector3.Magnitude(_character.Movement.Position - position) < reach;
        }

        public bool HaveEnemy()
        {
            return this.Enemy.IsNull() == false;
        }

        public bool EnemyIsInSameEnterable()
        {
            // Also true when both characters are outside, since both Enterables are then null.
            return Enemy is Character attackableCharacter && attackableCharacter.Enterable == _character.Enterable;
        }

        /// <summary>
        /// Reads the current Group as the old one to unsubscribe from.
        /// </summary>
        public void AssignGroup(Group group)
        {
            if (_character.Group != null)
            {
                _character.Group.OnEnemyChanged -= OnGroupEnemyChanged;
            }

            if (group != null)
            {
                group.OnEnemyChanged += OnGroupEnemyChanged;
            }
        }

        public void OnCharacterDeath()
        {
            if (_character.Group != null)
            {
                _character.Group.OnEnemyChanged -= OnGroupEnemyChanged;
            }
        }

        private void Test_RemoveAmmo()
        {
            _character.ItemsContainer.AmmunitionHandler.RemoveAmmo();
        }

        /// <summary>
        /// Needs Enemy set and at least one character in the group. Distance is measured from the
        /// group's first character. With FightRange 20 and reach 2, a distance of 25 moves, 15 does
        /// not because it exceeds 10, and 8 depends on spacing: with radius 2 and 4 characters,
        /// separation must be below 4.
        /// </summary>
        public bool ShouldMoveToEnemy()
        {
            if (_character.Group == null)
                return true;

            var group = _character.Group;
            var distance = (group.Characters[0].Position - _character.FightModule.Enemy.Position).magnitude;
            if (distance > group.FightRange)
                return true;

            if (distance > _character.FightModule.GetCombatStats().Reach * 5)
                return false;

            return group.SeparationBetweenCharacter <
                   group.Radius * 0.5f
                   * group.Characters.Count;
        }
    }
}
