/*
 * Plays the visual and audio response to one attack by a character: an attack animation keyed by
 * the weapon's resource type, then a muzzle flash and a bullet tracer toward the opponent for
 * ranged weapons with ammo, then a shot sound through the character's group. Play is the single
 * entry point and runs these steps in that fixed order.
 */
using Controllers;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Views
{
    public class CharacterAttackFeedback : MonoBehaviour
    {
        [SerializeField] private Character _character;
        [SerializeField] private GunFireEffect gunFireEffect;
        [SerializeField] private Transform fireEffectPoint;

        [Inject] private BulletTracerController _bulletTracerController;
        private Weapon Weapon => _character.Weapon;

        public void Play(IAttackable opponent)
        {
            PlayAttackAnimation();
            PlayGunfireAnimation();
            PlayBulletTrace(opponent);
            PlayAudio();
        }

        private void PlayAttackAnimation()
        {
            var resourceID = Weapon.ResourceType;
            _character.AnimationController.Attack(resourceID);
        }

        private void PlayGunfireAnimation()
        {
            // Melee weapons and an empty ammo supply leave no flash; the same two checks guard the
            // tracer below.
            if (Weapon.IsMeleeWeapon()) return;
            if(!_character.ItemsContainer.HasAmmo()) return;

            // When this object is inactive in the hierarchy, the group's effect plays in place of
            // this character's own.
            if (!gameObject.activeInHierarchy)
            {
                _character.Group.GunFireEffect.StartAnimation();
                return;
            }

            gunFireEffect.StartAnimation();
        }

        private void PlayBulletTrace(IAttackable opponent)
        {
            if (Weapon.IsMeleeWeapon()) return;
            if(!_character.ItemsContainer.HasAmmo()) return;

            // The tracer starts at the fire point when one is assigned and at the group position
            // otherwise; a character inside a building fires from its shot raycaster instead.
            var fromPosition = (fireEffectPoint != null) ? fireEffectPoint.position : _character.Group.Position;

            if (_character.IsInsideBuilding())
            {
                fromPosition = _character.ShotRaycaster.transform.position;
            }

            _bulletTracerController.ShowTrace(fromPosition, opponent.Position, false);
        }

        private void PlayAudio()
        {
            if (_character.Group != null)
            {
                _character.Group.AudioChatter.PlayShotFiredClip(Weapon.ResourceType, false);
            }
        }
    }
}
