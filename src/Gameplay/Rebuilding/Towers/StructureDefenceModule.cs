/*
 * Drives a structure's defence. It wires the attack performer to the structure's resource
 * container, picks a target, and forwards weapon, worker and activation settings to the performer.
 * It also keeps the detection radius and the field-of-view circle matched to the reach of the
 * weapon in use. TryToAttack is called with the worker who shoots; on a successful shot it draws a
 * tracer from a random shot point and records when the shot happened and which group was hit.
 * Resource updates re-run the reach calculation, so the range follows the weapon stock.
 */
using System;
using Audio;
using Controllers;
using Controllers.Time;
using Gameplay.CollisionDetections;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.LineOfSlight;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Towers
{
    public class StructureDefenceModule : MonoBehaviour
    {
        [SerializeField] private Structure structure;
        [SerializeField] private StructureAttackPerformer attackPerformer;
        [SerializeField] private CollisionDetector collisionDetector;

        [SerializeField] private FieldOfViewVisualizer fieldOfViewVisualizer;

        [SerializeField] private Transform[] shotPoints;
        
        public float LastTimeAttacked { get; private set; }
        public Group LastAttackedGroup { get; private set; }

        /// <summary>
        /// Seconds after an attack during which GetTargetType reports the structure as shooting.
        /// </summary>
        private const float LastAttackInterval = 10;

        [Inject]
        public void Construct(SoundEffectsHandler sfxHandler, BulletTracerController bulletTracerController)
        {
            // The performer needs the container before its ammo and weapon checks can run.
            attackPerformer.Construct(structure.ResourcesContainer);
            _bulletTracerController = bulletTracerController;
        }

        private void Awake()
        {
            structure.ResourcesContainer.OnResourcesUpdated += UpdateFieldOfView;
        }

        private void OnDestroy()
        {
            structure.ResourcesContainer.OnResourcesUpdated -= UpdateFieldOfView;
        }

        public void TryToAttack(Character worker)
        {
            if(!GetRandomEnemyInNearestGroup(out var enemy))
                return;

            if (attackPerformer.Attack(worker, enemy))
            {
                // Range's upper bound is exclusive for ints, so any index from 0 to Length - 1 can
                // be picked.
                var shotPointPosition = shotPoints[UnityEngine.Random.Range(0, shotPoints.Length)].position;
                _bulletTracerController.ShowTrace(shotPointPosition, enemy.transform.position, IsSelectedDefaultWeapon);
                LastTimeAttacked = TimeController.GameplayTime;
                LastAttackedGroup = enemy.Group;
            }
        }

        /// <summary>
        /// Sorts detected groups by distance to the structure, then searches only groups that are
        /// hostile to the player, not inside a building and attackable. It returns the first
        /// character in group order that the raycaster can shoot; a farther group is tried only
        /// when no character in a nearer one can be shot.
        /// </summary>
        private bool GetRandomEnemyInNearestGroup(out Character enemy)
        {
            enemy = null;
            collisionDetector.SortGroupsByDistance(structure.transform.position);
    
            foreach (Group group in collisionDetector.Groups)
            {
                if (group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile && !group.IsInBuilding() && group.CanBeAttacked())
                {
                    foreach (var character in group.Characters)
                    {
                        if (attackPerformer.CanShot(character))
                        {
                            enemy = character;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public TargetType GetTargetType()
        {
            // A structure with no hit points left is not a target at all.
            if (structure.Health.Hp <= 0)
            {
                return TargetType.None;
            }
            
            return AttackedInLastTime(LastAttackInterval) ? TargetType.BuildingShooting : TargetType.BuildingPassive;
        }

        public void AllowFire()
        {
            attackPerformer.AllowFire();
        }

        public void SetupAdditionalRatioCooldown(float ratioCooldown)
        {
            attackPerformer.SetAdditionalRatioCooldown(ratioCooldown);
        }

        public Weapon DefaultWeapon => _defaultWeapon;
        
        /// <summary>
        /// Registers the fallback weapon on the performer; SetupWeapon later compares against it by
        /// reference to decide the default flag.
        /// </summary>
        public void SetDefaultWeapon(Weapon weaponData)
        {
            _defaultWeapon = weaponData;
            attackPerformer.SetupWeapon(_defaultWeapon, true);
        }
        
        public void SetupWeapon(Weapon weaponData)
        {
            SelectedWeapon = weaponData;
            IsSelectedDefaultWeapon = SelectedWeapon == _defaultWeapon;
            
            attackPerformer.SetupWeapon(weaponData, IsSelectedDefaultWeapon);
            // Listeners of OnWeaponChanged run after the performer and the range are already
            // updated.
            UpdateFieldOfView();
            OnWeaponChanged?.Invoke();
        }

        public void SetFieldOfView(Weapon weapon)
        {
            fieldOfViewVisualizer.viewRadius = weapon.Stats.Reach;
        }
        
        public void SetActivateStatus(bool status)
        {
            attackPerformer.SetActivateStatus(status);
        }

        public void SetCurrentWorkersCount(int towerWorkWorkersWorking)
        {
            attackPerformer.SetCurrentWorkersCount(towerWorkWorkersWorking);
        }

        public StructureAttackPerformer StructureAttackPerformer => attackPerformer;

        public bool AttackedInLastTime(float seconds)
        {
            var timePassedSinceLastAttack = TimeController.GameplayTime - LastTimeAttacked;
            // Example: an attack at 100 with the time now at 105 gives 5, which is under the
            // 10-second interval.
            return timePassedSinceLastAttack < seconds;
        }
        
        public void HandleCursorReleased()
        {
            // Hides the range circle when the cursor is released, if showing is enabled.
            if (_isShowingFovEnabled)
            {
                fieldOfViewVisualizer.gameObject.SetActive(false);
            }
        }
        
        public Action OnWeaponChanged;
        public Weapon SelectedWeapon { get; private set; }
        public bool IsSelectedDefaultWeapon { get; private set; }
        
        private void OnMouseEnter()
        {
            if (_isShowingFovEnabled)
            {
                fieldOfViewVisualizer.gameObject.SetActive(true);
            }
        }
        
        private void OnMouseExit()
        {
            if (_isShowingFovEnabled)
            {
                fieldOfViewVisualizer.gameObject.SetActive(false);
            }
        }

        private void UpdateFieldOfView()
        {
            // Returns early until both a selected weapon and a default weapon are set.
            if(SelectedWeapon == null || _defaultWeapon == null)
                return;

            // Selected reach applies only to a non-default weapon whose resource the structure
            // holds; otherwise the default weapon's reach is used.
            float reach = 0;
            
            if (SelectedWeapon != _defaultWeapon && structure.ResourcesContainer.HasResource(SelectedWeapon.ResourceType))
            {
                reach = SelectedWeapon.Stats.Reach;
            }
            else
            {
                reach = _defaultWeapon.Stats.Reach;
            }

            fieldOfViewVisualizer.viewRadius = reach;
            // The collider radius is set as well, so the detection range equals the chosen reach.
            collisionDetector.Collider.radius = reach;
        }
        
        private BulletTracerController _bulletTracerController;
        private Weapon _defaultWeapon;
        private bool _isShowingFovEnabled = true;
        
        public void EnableShowingFov() => _isShowingFovEnabled = true;
        
        /// <summary>
        /// Also hides the circle at once, so it does not stay visible after showing is disabled.
        /// </summary>
        public void DisableShowingFov()
        {
            _isShowingFovEnabled = false;
            fieldOfViewVisualizer.gameObject.SetActive(false);
        }
    }
}
