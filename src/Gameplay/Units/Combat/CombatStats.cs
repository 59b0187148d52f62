/*
 * Holds one unit's combat tuning as serialized fields and turns it into per-attack numbers. Damage
 * is the base value unless the target is a Structure whose draft matches a configured bonus entry,
 * in which case that entry's multiplier scales it. Hit chance falls off linearly with distance out
 * to the reach, is lifted by a minimum chance, and is certain inside close range. Copy takes
 * values over from another instance.
 */
using System;
using System.Linq;
using Gameplay.Rebuilding;
using UnityEngine;

namespace Gameplay.Units.Combat
{
    [Serializable]
    public class CombatStats
    {
        [SerializeField] private float attackCooldownGTS = 2;
        [SerializeField] private float _reach;
        [SerializeField] private float _closeRange;
        [SerializeField] private float _damage;
        [SerializeField, Range(0, 1)] private float _minHitChance = 0.2f;
        [SerializeField] private int _initiative;
        [SerializeField] private StructureBonus[] _structureBonus;

        public float AttackCooldownGts =>attackCooldownGTS;
        public float Reach => _reach;
        public int Initiative => _initiative;

        public float GetDamage() => _damage;

        /// <summary>
        /// A matching structure bonus overrides the base damage; any other object, including null,
        /// gets the base value.
        /// </summary>
        public float GetDamage(object obj)
        {
            if (TryStructureBonuses(obj,out float dmg))
                return dmg;

            return _damage;
        }

        /// <summary>
        /// Example with reach 10, minimum chance 0.2 and both modifiers 1: at distance 5 the result
        /// is 1 - 0.5 + 0.2 = 0.7; at 10 or beyond it is 0.2; anything below the scaled close range
        /// returns 1.
        /// </summary>
        public float GetChanceToHit(Vector3 from, Vector3 to, float closeRangeModifier = 1, float minHitChanceModifier = 1)
        {
            var distance = Vector3.Distance(from, to);

            if (distance < _closeRange * closeRangeModifier)
                return 1;
            
            return Mathf.Clamp01(1 - Mathf.Clamp01(distance / _reach) + _minHitChance * minHitChanceModifier);
        }

        private bool TryStructureBonuses(object obj, out float dmg)
        {
            dmg = 0;
            
            if (obj is not Structure structure) return false;

            // The first entry whose draft equals the structure's draft wins, so with damage 10 and
            // multiplier 1.5 the result is 15 and later entries are not checked.
            foreach (var structureBonus in _structureBonus)
            {
                if (structureBonus.PlaceableObjectDraft.Equals(structure.Draft))
                {
                    dmg = _damage * structureBonus.Multiplier;
                    return true;
                }
            }

            return false;
        }
        
        [Serializable]
        private struct StructureBonus
        {
            public PlaceableObjectDraft PlaceableObjectDraft;
            public float Multiplier;
        }

        public void Copy(CombatStats combatsStats)
        {
            attackCooldownGTS = combatsStats.attackCooldownGTS;
            _reach = combatsStats._reach;
            _damage = combatsStats._damage;
            _initiative = combatsStats._initiative;
            // ToArray gives this instance its own array, so later changes to the other instance's
            // array do not reach it.
            _structureBonus = combatsStats._structureBonus?.ToArray();
        }
    }
}
