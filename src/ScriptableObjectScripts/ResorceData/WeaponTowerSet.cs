/*
 * Holds an editor-set array of Weapon assets. AvailableWeapons returns that array itself, not a
 * copy.
 */
using Gameplay.Units.Equipment;
using UnityEngine;

namespace ScriptableObjectScripts.ResorceData
{
    [CreateAssetMenu(fileName = "WeaponTowerSet", menuName = "ScriptableObject/WeaponTowerSet")]
    public class WeaponTowerSet : ScriptableObject
    {
        [SerializeField] private Weapon[] _availableWeapons;
        public Weapon[] AvailableWeapons => _availableWeapons;
    }
}
