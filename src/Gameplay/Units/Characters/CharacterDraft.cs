/*
 * Asset that defines one character type: its prefab, abilities, sun and water effects, base stats,
 * default equipment, experience levels, leader modifiers and per-type penalties to accuracy and
 * damage. Fight and experience code read these values straight from the asset instead of copying
 * them.
 */
using System;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.Modifiers;
using UnityEngine;

namespace Gameplay.Units.Characters
{
    [CreateAssetMenu(menuName = "SELROZO/CharacterDraft", fileName = "CharacterDraft")]
    public class CharacterDraft : ScriptableObject
    {
        public CharacterType Type;
        public GameObject Prefab;

        public bool CanClimb;
        public bool CanPickUpItems;

        public float SunDamagePerGth = 50f;
        public Vector2 SunResistance = Vector2.one;
        [Range(0f, 100f)]
        public float NightRecoveryPercentagePerGth = 1f;
        [Range(0f,1f)] 
        public float InWaterDmgModifer = 1f;

        public CharacterStats characterStats;

        public Weapon DefaultWeapon;
        public Gear DefaultGear;
        /// <summary>
        /// When set, the character spends no ammo, because TryRemoveAmmo returns early.
        /// </summary>
        public bool UnlimitedAmmo;
        public int experienceForKill;
        /// <summary>
        /// CharacterExperience reads this array. Each threshold is compared against points earned
        /// since the last level-up, because points reset to 0 on every level-up.
        /// </summary>
        public ExperienceLevel[] charactersExperienceLevels;
        
        public CharacterModifier[] LeaderModifiers;
        
        /// <summary>
        /// The first entry whose Type matches the opponent's draft type multiplies the hit chance
        /// by its value.
        /// </summary>
        public CharacterAccuracyDecreaseValue[] CharacterAccuracyDecreaseValues;
        /// <summary>
        /// The first entry whose Type matches the opponent's TargetType multiplies the damage by
        /// its value.
        /// </summary>
        public CharacterDamageDecreaseValue[] CharacterDamageDecreaseValues;
        

        [Serializable]
        public class ExperienceLevel
        {
            public int level;
            public int experienceThreshold;
            public Sprite experienceIcon;
            public CharacterModifiers characterModifiers;
        }

        [Serializable]
        public class CharacterModifiers
        {
            public float closeRangeMultiplier;
            public float minHitChanceMultiplier;
            public float scavengingSpeedMultiplier;
        }

        [Serializable]
        public class CharacterAccuracyDecreaseValue
        {
            public CharacterType Type;
            
            public float AccuracyDecreaseValue;
        }

        [Serializable]
        public class CharacterDamageDecreaseValue
        {
            public TargetType Type;

            public float DamageDecreaseValue;
        }
    }
}
