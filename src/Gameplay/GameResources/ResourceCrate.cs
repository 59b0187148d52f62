/*
 * Holds one resource type with a normalized fill from 0 up to a cap of at most 1. Every write goes
 * through SetQuantity, which raises OnChangeQuantity. OnRestored fires when an empty crate gains
 * something, and OnEmpty fires when it drains or is cleared. The "true quantity" methods convert
 * between the normalized fill and per-type units through the GetTrueQuantity extensions, where
 * ammo scales by 100 and all other types by 1. The extensions also classify resource ids as
 * weapons or gear using ResourcesDataContainer.
 */
using System;
using Data.Resorces;
using Gameplay.Units.Equipment;
using UnityEngine;

namespace Gameplay.GameResources
{
    public class ResourceCrate
    {
        public readonly ResourceID ResourceID;

        /// <summary>
        /// The cap starts at 1. SetMaxQuantity can lower it but never raises it above 1, and Clear
        /// restores it to 1.
        /// </summary>
        private float _maxQuantity = 1f;
        private float _quantity;

        public event Action OnChangeQuantity;
        public event Action OnRestored;
        public event Action OnEmpty;

        public ResourceCrate(ResourceID resourceID, float amount)
        {
            ResourceID = resourceID;
            // Field initializers run before the constructor body, so the amount is clamped to
            // [0,1]: 1.7 becomes 1 and -0.2 becomes 0.
            _quantity = Mathf.Clamp(amount, 0f, _maxQuantity);
        }

        private void SetQuantity(float quantity)
        {
            _quantity = quantity;
            OnChangeQuantity?.Invoke();
        }

        public float Quantity => _quantity;
        public float MaxQuantity => _maxQuantity;

        public void Add(float quantity)
        {
            // Measured before the change. Adding zero or a negative amount never counts as a
            // restore.
            bool wasEmpty = IsEmpty() && quantity > 0f;
            SetQuantity(Mathf.Clamp(_quantity + quantity, 0f, _maxQuantity));
            if (wasEmpty) OnRestored?.Invoke();
        }
        public void Subtract(float quantity)
        {
            SetQuantity(Mathf.Clamp(_quantity - quantity, 0f, _maxQuantity));
            // Fires on every Subtract that leaves the crate empty, even if it was already empty.
            if (IsEmpty()) OnEmpty?.Invoke();
        }
        public void SetMaxQuantity(float maxQuantity)
        {
            // Lowering the cap trims the current fill: a quantity of 0.8 with a new cap of 0.5
            // becomes 0.5.
            _maxQuantity = Mathf.Clamp01(maxQuantity);
            SetQuantity(Mathf.Clamp(_quantity, 0f, _maxQuantity));
        }
        public void Clear(bool shouldCallOnEmpty = true)
        {
            _maxQuantity = 1f;
            SetQuantity(0f);
            if (shouldCallOnEmpty)
                OnEmpty?.Invoke();
        }

        #region True Quantity
        
        public void AddTrueQuantity(float quantity)
        {
            // Converts to the normalized scale. For ammo, AddTrueQuantity(25) adds 25 / 100 =
            // 0.25.
            var normalizeValue = quantity / ResourceID.GetTrueMaxQuantity();
            Add(normalizeValue);
        }
        
        public void AddTrueQuantity(int quantity)
        {
            // GetTrueMaxQuantity returns float, so an int divided by it is not truncated.
            var normalizeValue = quantity / ResourceID.GetTrueMaxQuantity();
            Add(normalizeValue);
        }

        public void SubtractTrueQuantity(float quantity)
        {
            var normalizeValue = quantity / ResourceID.GetTrueMaxQuantity();
            Subtract(normalizeValue);

            // Subtract has already raised OnEmpty for an empty result, so this call can notify
            // listeners a second time.
            if (IsEmpty()) OnEmpty?.Invoke();
        }
        
        public void SubtractTrueQuantity(int quantity)
        {
            var normalizeValue = quantity / ResourceID.GetTrueMaxQuantity();
            Subtract(normalizeValue);

            if (IsEmpty()) OnEmpty?.Invoke();
        }

        public int GetTrueQuantity()
        {
            // Truncates toward zero: ammo at 0.257 gives 25.
            return (int) (_quantity * ResourceID.GetTrueMaxQuantity());
        }

        public int GetTrueMaxQuantity()
        {
            return (int)(_maxQuantity * ResourceID.GetTrueMaxQuantity());
        }
        
        #endregion
        

        public bool IsEmpty()
        {
            // A value within Vector3.kEpsilon of zero is snapped to exactly 0 through SetQuantity,
            // so calling IsEmpty can itself raise OnChangeQuantity.
            if (_quantity != 0 && _quantity >= 0 - Vector3.kEpsilon && _quantity <= 0 + Vector3.kEpsilon)
                SetQuantity(0);
            return _quantity <= 0;
        }
        public bool IsValid()
        {
            return ResourceID != ResourceID.None;
        }
        public bool IsFull()
        {
            // Compares against the current cap, not against 1.
            return _quantity >= _maxQuantity;
        }
        public float Fill()
        {
            // The fill is relative to the cap: a quantity of 0.25 under a cap of 0.5 returns 0.5.
            return _quantity / _maxQuantity;
        }

        /// <summary>
        /// Splits the count into whole and fractional crates and converts each part. For ammo, 2.5
        /// crates gives 100 × 2 + 50 = 250.
        /// </summary>
        public static int ConvertCratesToTrueQuantity(float cratesCount, ResourceID resourceID)
        {
            var fullCratesCount = (int) cratesCount;
            var leftCratesQuantity = cratesCount - (int) cratesCount;

            var fullCratesTrueQuantity = new ResourceCrate(resourceID, 1).GetTrueQuantity() * fullCratesCount;
            var leftCratesTrueQuantity = new ResourceCrate(resourceID, leftCratesQuantity).GetTrueQuantity();

            return fullCratesTrueQuantity + leftCratesTrueQuantity;
        }
    }

    public static class ResourceCrateExtensions
    {
        /// <summary>
        /// Convert normalize ResourceCrate quantity to integer, f.e. fuel
        /// </summary>
        public static float GetTrueQuantity(this ResourceCrate resourceCrate)
        {
            return GetTrueQuantity(resourceCrate.ResourceID, resourceCrate.Quantity);
        }

        public static float GetTrueQuantity(this ResourceCrate resourceCrate, float value)
        {
            return GetTrueQuantity(resourceCrate.ResourceID, value);
        }
        
        public static float GetTrueMaxQuantity(this ResourceID resourceType)
        {
            return GetTrueQuantity(resourceType, 1);
        }
        
        /// <summary>
        /// Convert normalize ResourceCrate quantity to integer, f.e. fuel
        /// </summary>
        public static float GetTrueQuantity(this ResourceID resourceType, float value)
        {
            // The input is clamped to [0,1], so one call never scales beyond a single full crate.
            value = Mathf.Clamp01(value);

            switch (resourceType)
            {
                // 1 = 100%
                default:
                    return value;

                case ResourceID.res_fuel:
                    return value * 1f;

                // max 100
                case ResourceID.res_ammo:
                    return value * 100f;
            }
        }
        

        public static bool IsWeapon(this ResourceID resourceID, bool includeMelee)
        {
            if (resourceID == ResourceID.None)
                return false;

            var resourceData = ResourcesDataContainer.Instance.GetResourceDataByType(resourceID);
            // When melee is excluded, a melee Weapon returns false. Otherwise the answer is simply
            // whether the data is a Weapon, and missing data gives false.
            if (includeMelee == false)
            {
                if (resourceData is Weapon weapon && weapon.IsMeleeWeapon()) 
                    return false;
            }
            return resourceData != null && resourceData is Weapon;
        }
        public static bool IsGear(this ResourceID resourceType)
        {
            if (resourceType == ResourceID.None)
                return false;

            var resourceData = ResourcesDataContainer.Instance.GetResourceDataByType(resourceType);
            return resourceData is Gear;
        }
    }
}
