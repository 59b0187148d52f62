/*
 * Asset describing one spawnable group: its draft, character count range, weapon, and four 0–1
 * weights that GroupSpawnDataController uses when it draws groups.
 */
using Gameplay.GameResources;
using UnityEngine;

namespace Gameplay.Units.Spawning
{
    [CreateAssetMenu(menuName = "Selrozo/SpawnPoint/Data", fileName = "GroupSpawnData", order = 0)]
    public class GroupSpawnData : ScriptableObject
    {
        public GroupDraft Draft;
        public int MinCharacters;
        public int MaxCharacters;
        public ResourceID Weapon;

        [Range(0f, 1f)] public float DayWeight;
        [Range(0f, 1f)] public float NightWeight;
        [Range(0f, 1f)] public float DayBuildingWeight;
        [Range(0f, 1f)] public float NightBuildingWeight;

        /// <summary>
        /// When set, the chosen weight is multiplied by the immigrants spawner's citizenship
        /// flexibility multiplier at draw time.
        /// </summary>
        public bool WeightDependsOnCitizensCount;
    }
}
