/*
 * Runs a structure's shooting cycle: a cooldown timer counted down in Update, a fire permission
 * that opens when the timer runs out, and a hit roll with damage when Attack is called. Construct
 * must supply the resource container before any ammo or weapon check runs. SetupWeapon sets the
 * current weapon and records it as the fallback default when flagged. A non-default weapon fires
 * only while the container holds ammo and that weapon's resource; otherwise shots fall back to the
 * default weapon.
 */
using System;
using Controllers.Time;
using Gameplay.GameResources;
using Gameplay.Guns;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using UnityEngine;

namespace Gameplay.Rebuilding.Towers
{
    public class StructureAttackPerformer : MonoBehaviour
    {
        [SerializeField]
        private ShotRaycaster shotRaycaster;
        
        [SerializeField]
        private bool drawGizmo;
        
        public float Timer => _timer;
        public Group LastAttackedGroup { get; private set; }
        public float LastTimeAttacked { get; private set; }
        /// <summary>
        /// Raised on each successful Attack with the weapon used and whether that weapon is the
        /// default one.
        /// </summary>
        public Action<Weapon, bool> OnFire;
        
        private ResourcesContainer _resourcesContainer;

        private Weapon _currentWeapon;
        private Weapon _defaultWeapon;
        private bool _isDefaultWeapon;
        private float _timer;

        private bool _isActivated;
        private bool _canFire;

        /// <summary>
        /// Divisor of the weapon cooldown in UpdateTimer; for a usable non-default weapon it is
        /// capped at the number of crates of that weapon.
        /// </summary>
        private int _currWorkersCount;

        /// <summary>
        /// Maximum relative jitter of the cooldown, so 0.2 allows up to 20% shorter or longer.
        /// </summary>
        private float _additionalRatioCooldown;

        public void Construct(ResourcesContainer resourcesContainer)
        {
            _resourcesContainer = resourcesContainer;
        }

        public void SetupWeapon(Weapon weapon, bool isDefaultWeapon)
        {
            _currentWeapon = weapon;
            _isDefaultWeapon = isDefaultWeapon;
            if (_isDefaultWeapon)
            {
                _defaultWeapon = weapon;
            }
            UpdateTimer(_currentWeapon);
        }

        public void SetActivateStatus(bool isActivated)
        {
            _isActivated = isActivated;
        }

        public void SetCurrentWorkersCount(int currWorkersCount)
        {
            var canAttack = CanAttackWithSelectedWeapon();

            if (canAttack && !_isDefaultWeapon)
            {
                // Each crate of the weapon supports one worker: with 2 crates and 4 workers the
                // divisor becomes 2.
                _currWorkersCount = Mathf.Min(GetCurrentWeaponCount(), currWorkersCount);
            }
            else
            {
                _currWorkersCount = currWorkersCount;
            }

            // The timer is recomputed right away with the weapon that would actually fire.
            var weapon = canAttack
                ? _currentWeapon
                : _defaultWeapon;

            UpdateTimer(weapon);
        }

        public void AllowFire()
        {
             _canFire = true;
        }

        private void StopFire()
        {
            _canFire = false;
        }

        private void Update()
        {
            // Counts down only while activated and not yet allowed to fire; once the timer reaches
            // zero or below, firing stays allowed until an attack uses it up.
            if (_isActivated && !_canFire)
            {
                if (_timer > 0)
                {
                    var newTimer = _timer - Controllers.Time.TimeController.GameplayDeltaTime;
                    SetTimer(newTimer);
                }
                else
                {
                    AllowFire();
                }
            }
        }
        
        public bool Attack(Character shooter, Character character)
        {
            // Returns false without firing or touching the timer when the cooldown has not elapsed
            // or the raycaster reports no shot to the target.
            if (_canFire && CanShot(character))
            {
                LastTimeAttacked = Controllers.Time.TimeController.GameplayTime;
                LastAttackedGroup = character.Group;
                
                var cantAttackWithSelectedWeapon = !CanAttackWithSelectedWeapon();
                var weapon = cantAttackWithSelectedWeapon ? _defaultWeapon : _currentWeapon;
                
                OnFire?.Invoke(weapon, weapon == _defaultWeapon);
                
                // The hit roll: with a chance of 0.7, a random value of 0.5 hits and a value of
                // 0.8 misses.
                var chanceToAttack = shooter.FightModule.GetChanceToAttack(character.Position, weapon.Stats);
                var currentChance = UnityEngine.Random.value;
                var hit = chanceToAttack >= currentChance;
                
                LogPrinter.PrintLog($"{gameObject.name} attack {character.name} - chanceToAttack {chanceToAttack} - hit {hit}");
                
                if (hit)
                {
                    ApplyDamageTo(character, weapon);
                }

                // The next cooldown is set whether or not the shot hit.
                UpdateTimer(weapon);

                // Ammo is spent only when the selected weapon was usable; fallback shots with the
                // default weapon cost nothing.
                if (!cantAttackWithSelectedWeapon)
                {
                    RemoveBullet();
                }
                
                // Closing fire here lets Update count the new cooldown down.
                StopFire();
                return true;
            }

            return false;   
        }

        public void TestChanceToHit(Character shooter, Character oppoennet)
        {
            var weapon =
                CanAttackWithSelectedWeapon() ? _currentWeapon : _defaultWeapon;
            
            Debug.Log(shooter.FightModule.GetChanceToAttack(oppoennet.Position, weapon.Stats));
        }
        
        public bool CanAttackWithSelectedWeapon()
        {
            // The default weapon is always usable; any other needs both ammo and its own resource
            // in the container.
            return _isDefaultWeapon || (HasBullets() && HasWeapon());
        }

        public bool CanShot(Character character)
        {
            return shotRaycaster.CanShot(character.Movement.Position);
        }

        private bool HasBullets()
        {
            return _resourcesContainer.HasResource(ResourceID.res_ammo);
        }

        private bool HasWeapon()
        {
            return _resourcesContainer.HasResource(_currentWeapon.ResourceType);
        }

        private void UpdateTimer(Weapon weapon)
        {
            // Skips when no weapon is set, as when the default weapon has not been assigned yet.
            if (weapon == null)
                return;
            
            // Example: a cooldown of 6 with 2 workers gives 3, and a ratio of 0.2 then yields a
            // final value between 2.4 and 3.6.
            var timer = weapon.Stats.AttackCooldownGts / _currWorkersCount;
            var randomTimer = timer * UnityEngine.Random.Range(-_additionalRatioCooldown, _additionalRatioCooldown);
            timer += randomTimer;
            
            SetTimer(timer);
        }

        private void RemoveBullet()
        {
            // The weapon's ammo use is divided by the value GetTrueQuantity returns for 1 to get
            // the amount removed from the container.
            var countRemoved = _currentWeapon.ammoAmountUsed / 
                               ResourceID.res_ammo.GetTrueQuantity(1f);
            _resourcesContainer.RemoveResource(ResourceID.res_ammo, countRemoved, true);
        }
        
        private void ApplyDamageTo(Character character, Weapon weapon)
        {
            var damage = weapon.Stats.GetDamage(character.Health);
            character.SubtractHp(damage, SubtractionHpReason.Enemy);
        }

        private int GetCurrentWeaponCount()
        {
            return _resourcesContainer.GetCratesCount(_currentWeapon.ResourceType);
        }

        private void OnDrawGizmos()
        {
            if(!drawGizmo)
                return;

            Gizmos.color = new Color32(143, 234, 191, 145);
            Gizmos.DrawSphere(transform.position, _currentWeapon.Stats.Reach);
        }

        public void SetTimer(float timer)
        {
            _timer = timer;
        }
        
        public void SetAdditionalRatioCooldown(float ratioCooldown)
        {
            _additionalRatioCooldown = ratioCooldown;
        }
    }
}
