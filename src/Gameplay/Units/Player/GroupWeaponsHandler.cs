/*
 * Works out one weapon that stands for the whole group and keeps the group pointer icon, fight
 * range and field-of-view radius in line with it. Initialize starts from the shared melee weapon
 * and subscribes to member add/remove and to the group's resource container. Member weapon
 * changes, ammo running out and ammo being restored all lead to UpdateGroupWeapon, which picks the
 * longest-reach usable weapon. Weapon resources added to the container are handed out one per
 * member who has the default melee weapon, and ammo resources refill every living member.
 */
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.LineOfSlight;
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.Player
{
    public class GroupWeaponsHandler : MonoBehaviour
    {
        [SerializeField] private Group _group;
        [SerializeField] private FieldOfViewVisualizer _fieldOfViewVisualizer;

        /// <summary>
        /// The group's current representative weapon. It stays null until SetWeapon first runs,
        /// which Initialize does.
        /// </summary>
        private Weapon _weapon;

        public event System.Action<Weapon> OnWeaponChange;

        public void Initialize()
        {
            SetWeapon(ResourcesDataContainer.Instance.MeleeWeapon);

            _group.OnCharacterAdded += OnCharacterAdded;
            _group.OnCharacterRemoved += OnCharacterRemoved;
            _group.ResourcesContainer.OnResourceAdded += OnResourcesAdded;
        }

        private void OnDestroy()
        {
            _group.OnCharacterAdded -= OnCharacterAdded;
            _group.OnCharacterRemoved -= OnCharacterRemoved;
            _group.ResourcesContainer.OnResourceAdded -= OnResourcesAdded;
        }

        /// <summary>
        /// Both calls run for every added resource, and each one returns early when the resource
        /// isn't of its own kind.
        /// </summary>
        private void OnResourcesAdded(ResourcesContainer container, ResourceID resourceID, float quantity)
        {
            if (_group.ItemsRefillBlocked)
            {
                return;
            }

            AssignWeaponToGroup(resourceID, quantity);
            RefillAmmunition(resourceID);
        }

        private void OnCharacterAdded([NotNull] Character character)
        {
            character.ItemsContainer.WeaponHandler.OnWeaponChange += OnGroupMemberWeaponChange;
            character.ItemsContainer.AmmunitionHandler.OnAmmoEnded += HandleAmmoEnded;
            character.ItemsContainer.AmmunitionHandler.OnAmmoRestored += UpdateGroupWeapon;
            OnGroupMemberWeaponChange(character.ItemsContainer.WeaponHandler.Weapon);
        }

        private void OnCharacterRemoved([NotNull] Character character)
        {
            character.ItemsContainer.WeaponHandler.OnWeaponChange -= OnGroupMemberWeaponChange;
            character.ItemsContainer.AmmunitionHandler.OnAmmoEnded -= HandleAmmoEnded;
            character.ItemsContainer.AmmunitionHandler.OnAmmoRestored -= UpdateGroupWeapon;
        }

        private void OnGroupMemberWeaponChange(Weapon weapon)
        {
            UpdateGroupWeapon();
        }

        /// <summary>
        /// Draws on all containers before the radio warning, so the warning only plays when no ammo
        /// was found. Recomputing the group weapon afterward lets a member who is still out of ammo
        /// drop out of the choice.
        /// </summary>
        private void HandleAmmoEnded(Character character)
        {
            character.ItemsContainer.RefillAmmoFromEveryContainer();

            if (character.ItemsContainer.AmmunitionHandler.NeedAmmunition)
            {
                character.Group.Radio.SayNoAmmo();
            }

            UpdateGroupWeapon();
        }

        private void UpdateGroupWeapon()
        {
            SetWeapon(GetBestGroupWeapon());
        }

        /// <summary>
        /// Starts from the melee weapon and keeps the weapon with the highest reach among living
        /// members who hold a non-default weapon and have ammo. For example, with melee reach 1, a
        /// pistol at 5 and a rifle at 10 that has ammo, the rifle wins. If two weapons have equal
        /// reach, the earlier member's weapon is kept.
        /// </summary>
        private Weapon GetBestGroupWeapon()
        {
            Weapon weapon = ResourcesDataContainer.Instance.MeleeWeapon;

            foreach (var character in _group.Characters)
            {
                if (character.IsDead() || character.ItemsContainer.HasDefaultMeleeWeapon() ||
                    !character.ItemsContainer.HasAmmo())
                {
                    continue;
                }

                if (character.ItemsContainer.WeaponHandler.Weapon.Stats.Reach > weapon.Stats.Reach)
                {
                    weapon = character.ItemsContainer.WeaponHandler.Weapon;
                }
            }

            return weapon;
        }

        /// <summary>
        /// Returns early when the new weapon has the same ResourceType, so the event, icon and
        /// range refresh only run on a real change. The event fires before _weapon is replaced. The
        /// field-of-view radius is read from the group after RefreshFightRange, so the order of
        /// these steps matters.
        /// </summary>
        private void SetWeapon(Weapon weapon)
        {
            if (_weapon != null && _weapon.ResourceType == weapon.ResourceType)
            {
                return;
            }

            OnWeaponChange?.Invoke(weapon);

            _weapon = weapon;
            _group.Pointer.SetWeaponIcon(weapon.SpriteUI);
            _group.RefreshFightRange();

            _fieldOfViewVisualizer.viewRadius = _group.FightRange;
        }

        /// <summary>
        /// The quantity is floored to whole weapons, so 2.7 gives 2. Each living member with the
        /// default melee weapon takes one weapon, and one crate is removed from the group container
        /// per weapon given. Members who already hold another weapon don't use up the count.
        /// </summary>
        public void AssignWeaponToGroup(ResourceID resourceID, float quantity)
        {
            Weapon assigningWeapon = (Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resourceID) ==
                                      null)
                ? null
                : Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resourceID) as Weapon;

            if (assigningWeapon == null)
            {
                return;
            }

            int doneQuantity = Mathf.FloorToInt(quantity / 1f);

            foreach (Character character in _group.Characters)
            {
                if (character.IsDead())
                {
                    continue;
                }

                if (doneQuantity <= 0)
                {
                    break;
                }

                if (character.ItemsContainer.HasDefaultMeleeWeapon())
                {
                    character.ItemsContainer.WeaponHandler.AssignWeapon(assigningWeapon);
                    doneQuantity--;
                    _group.ResourcesContainer.RemoveCrates(resourceID, 1);
                }
            }

            OnGroupMemberWeaponChange(assigningWeapon);
        }

        /// <summary>
        /// Gives the weapon to the first living member who has the default melee weapon, then
        /// destroys the resource and stops. An empty crate or no such member leaves the resource
        /// untouched.
        /// </summary>
        public void AssignWeaponToGroup([NotNull] Resource resource)
        {
            Weapon assigningWeapon =
                (Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) ==
                 null)
                    ? null
                    : Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) as
                    Weapon;

            if (assigningWeapon == null)
            {
                return;
            }

            foreach (Character character in _group.Characters)
            {
                if (character.IsDead())
                {
                    continue;
                }

                if (resource.ResourceCrate.IsEmpty())
                {
                    break;
                }

                if (character.ItemsContainer.HasDefaultMeleeWeapon())
                {
                    character.ItemsContainer.WeaponHandler.AssignWeapon(assigningWeapon);
                    resource.Destroy(Resource.DestroyReason.AssignedAsWeaponToMember);

                    break;
                }
            }

            OnGroupMemberWeaponChange(assigningWeapon);
        }

        /// <summary>
        /// Only ammo goes through. Each living member refills from the group container, and then
        /// the group weapon is recomputed because members who were out of ammo may count again.
        /// </summary>
        private void RefillAmmunition(ResourceID resourceID)
        {
            if (resourceID != ResourceID.res_ammo)
            {
                return;
            }

            foreach (Character character in _group.Characters)
            {
                if (!character.IsDead())
                {
                    character.ItemsContainer.AmmunitionHandler.RefillAmmoFromContainer(_group.ResourcesContainer);
                }
            }

            UpdateGroupWeapon();
        }

        /// <summary>
        /// Every member is offered ammo from this resource in list order, and this overload doesn't
        /// recompute the group weapon.
        /// </summary>
        public void RefillAmmunition([NotNull] Resource resource)
        {
            if (resource.ResourceCrate.ResourceID != ResourceID.res_ammo)
            {
                return;
            }

            foreach (Character character in _group.Characters)
            {
                character.ItemsContainer.AmmunitionHandler.RefillAmmoFromResource(resource);
            }
        }

        /// <summary>
        /// If called before any weapon was chosen, this computes one first, so _weapon is set by
        /// the time its sprite is read.
        /// </summary>
        public Sprite GetCurrentWeaponSprite()
        {
            if (_weapon == null)
            {
                UpdateGroupWeapon();
            }

            return _weapon.SpriteUI;
        }
    }
}
