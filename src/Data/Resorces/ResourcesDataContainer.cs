/*
 * Serves as the asset-backed registry of all resource definitions, with lookups by ResourceID for
 * data, UI sprites, weapons and gear. The weapon and gear dictionaries are filled lazily from the
 * resources array. The weapon one is built on the first GetWeaponById or IsWeapon call, and the
 * gear one on the first GetGearById or IsGear call. Non-serialized flags make each build happen
 * once. The static Instance is set only by MarkAsInstance. In the editor, OnValidate refreshes
 * MeleeWeapon from the entry whose type is eq_basic_melee_weapon, and GetFireWeapons returns the
 * weapons other than that one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Data.Resorces
{
    [CreateAssetMenu(fileName = "ResourcesData", menuName = "ScriptableObject/ResourcesDataSets")]
    public class ResourcesDataContainer : ScriptableObject
    {
        private static ResourcesDataContainer _instance;

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old field name when the
        /// asset loads.
        /// </summary>
        [FormerlySerializedAs("allResorcesData")] [SerializeField]
        private ResourceData[] resources;

        [SerializeField] public Gameplay.Units.Equipment.Weapon MeleeWeapon;
        [SerializeField] private ScriptableObjectScripts.ResorceData.WeaponTowerSet _weaponTowerSet;

        /// <summary>
        /// Filled only by SetupWeapons. Until the first weapon lookup it is empty, so reading
        /// WeaponsData earlier yields an empty dictionary.
        /// </summary>
        private Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Weapon>
            _weaponsData = new Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Weapon>();

        /// <summary>
        /// Filled only by SetupGears. It is empty until the first gear lookup, and GearsData
        /// reflects that.
        /// </summary>
        private Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Gear>
            _gearsData = new Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Gear>();

        /// <summary>
        /// Marked NonSerialized so the flags are never written to the asset.
        /// </summary>
        [NonSerialized] private bool _weaponsSetup;
        [NonSerialized] private bool _gearsSetup;
        public static ResourcesDataContainer Instance => _instance;
        public ResourceData[] Resources => resources;
        public ScriptableObjectScripts.ResorceData.WeaponTowerSet WeaponTowerSet => _weaponTowerSet;

        public Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Weapon> WeaponsData =>
            _weaponsData;

        public Dictionary<Gameplay.GameResources.ResourceID, Gameplay.Units.Equipment.Gear> GearsData => _gearsData;

        /// <summary>
        /// Linear search that returns the first entry with that ResourceType, or null when there is
        /// none.
        /// </summary>
        public ResourceData GetResourceDataByType(Gameplay.GameResources.ResourceID resourceType)
        {
            foreach (ResourceData resource in resources)
            {
                if (resource.ResourceType == resourceType)
                    return resource;
            }

            return null;
        }

        public Sprite GetResourcesSprite(Gameplay.GameResources.ResourceID resourceID)
        {
            return GetResourcesSprite(GetResourceDataByType(resourceID));
        }

        /// <summary>
        /// Returns the sprite only when the given data is one of this container's entries, compared
        /// with ==. A null input or an entry from elsewhere gives null.
        /// </summary>
        public Sprite GetResourcesSprite([CanBeNull] ResourceData resourceData)
        {
            if (resourceData == null)
            {
                return null;
            }

            foreach (ResourceData data in resources)
            {
                if (data == resourceData)
                {
                    return data.SpriteUI;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the weapon cache on first use, and returns null for IDs that are not weapons.
        /// </summary>
        [CanBeNull]
        public Gameplay.Units.Equipment.Weapon GetWeaponById(Gameplay.GameResources.ResourceID weaponID)
        {
            if (!_weaponsSetup)
            {
                SetupWeapons();
            }

            if (_weaponsData.ContainsKey(weaponID))
            {
                return _weaponsData[weaponID];
            }

            return null;
        }

        [CanBeNull]
        public Gameplay.Units.Equipment.Gear GetGearById(Gameplay.GameResources.ResourceID gearID)
        {
            if (!_gearsSetup)
            {
                SetupGears();
            }

            if (_gearsData.ContainsKey(gearID))
            {
                return _gearsData[gearID];
            }

            return null;
        }

        /// <summary>
        /// Keeps entries that are Weapons and excludes the configured MeleeWeapon. If MeleeWeapon
        /// is null, every weapon is returned.
        /// </summary>
        public ResourceData[] GetFireWeapons()
        {
            return resources
                .Where(x => x is Gameplay.Units.Equipment.Weapon && x != MeleeWeapon)
                .ToArray();
        }


        private void OnValidate()
        {
            // The as cast leaves MeleeWeapon null when no entry has that type or when the entry is
            // not a Weapon.
            MeleeWeapon = GetResourceDataByType(Gameplay.GameResources.ResourceID.eq_basic_melee_weapon) as
                Gameplay.Units.Equipment.Weapon;
        }

        public void MarkAsInstance()
        {
            _instance = this;
        }

        public bool IsWeapon(Gameplay.GameResources.ResourceID resourceID)
        {
            if (!_weaponsSetup)
            {
                SetupWeapons();
            }

            return _weaponsData.Keys.Contains(resourceID);
        }

        public bool IsGear(Gameplay.GameResources.ResourceID resourceID)
        {
            if (!_gearsSetup)
            {
                SetupGears();
            }

            return _gearsData.Keys.Contains(resourceID);
        }

        private void SetupWeapons()
        {
            foreach (ResourceData resourceData in resources)
            {
                if (resourceData is Gameplay.Units.Equipment.Weapon weapon)
                {
                    // Dictionary.Add throws ArgumentException if two weapons share a ResourceType,
                    // and the flag below is then left false.
                    _weaponsData.Add(resourceData.ResourceType, weapon);
                }
            }

            _weaponsSetup = true;
        }

        private void SetupGears()
        {
            foreach (ResourceData resourceData in resources)
            {
                if (resourceData is Gameplay.Units.Equipment.Gear weapon)
                {
                    _gearsData.Add(resourceData.ResourceType, weapon);
                }
            }

            _gearsSetup = true;
        }
    }
}
