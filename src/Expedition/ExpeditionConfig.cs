/*
 * Serialized asset of expedition tuning values: tile volume and scavenge-time settings,
 * per-archetype POI thresholds, horde spawn chances and sizes, and view range. Its methods turn
 * the horde lists into random outcomes: whether a tile with a given building count gets a horde,
 * which enemy type it has and how many members.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.ObjectOnMap.POI;
using JutsuGamesConfig.Runtime;
using UnityEngine;


namespace Expedition
{
    [CreateAssetMenu(fileName = "ExpeditionConfig", menuName = "Configs/ExpeditionConfig")]
    public class ExpeditionConfig : Config
    {
        public int TileMaxVolumeForPoiVolumeCalculate => tileMaxVolumeForPoiVolumeCalculate;
        public float tileMaxVolume;
        [Header("Scavenge")] 
        public float tileVolumeMultiplier = 1;
        public float baseExpeditionScavengeTime;
        public float multiplierExpeditionScavengeTime;
        public float maxExpeditionScavengeTime;

        [Header("PoiData")] 
        [SerializeField] private int tileMaxVolumeForPoiVolumeCalculate = 25000; 
        
        [SerializeField] private List<PoiArchetypeTresholds> archetypeTresholds; 
        public List<PoiArchetypeTresholds> ArchetypeTresholds => archetypeTresholds;

        public int GetArchetypeTreshold(PoiArchetype type) =>
            archetypeTresholds.Find(t => t.PoiArchetype == type).OccurenceTreshold;
        
        [Header("Hordes")] 
        public List<HordeInTileProbability> probabilityToSpawnHordeInTile;
        public List<HordeTypeProbability> hordeTypeInTileProbabilities;
        public int minHordeMembersInTile;
        public int maxHordeMembersInTile;
        
        [Space]
        public float viewRangeIncreaseOnExpedition = 2;
        public string GetRandomEnemy()
        {
            // Weighted pick with probabilities scaled by 100: with probabilities 0.2 and 0.8 the
            // roll lies in 0..100, rolls up to 20 return the first type and the rest return the
            // second.
            float summ = 0;
            foreach (var hordeTypeProbability in hordeTypeInTileProbabilities)
            {
                summ += hordeTypeProbability.probability * 100;
            }
            var random = Random.Range(0f, summ);
            foreach (var hordeTypeProbability in hordeTypeInTileProbabilities)
            {
                if (random <= hordeTypeProbability.probability * 100) return hordeTypeProbability.type;
                random -= hordeTypeProbability.probability * 100;
            }
            // Fallback for a roll left above every remaining weight, as float rounding can cause;
            // with an empty list this indexes -1 and throws.
            return hordeTypeInTileProbabilities[hordeTypeInTileProbabilities.Count- 1].type;
        }

        public int GetRandomHordeMembersCount()
        {
            // The int overload of Random.Range excludes its upper bound, so the +1 makes the
            // maximum reachable: min 2 and max 5 give 2 to 5.
            return Random.Range(minHordeMembersInTile, maxHordeMembersInTile + 1);
        }

        public bool SpawnHorde(int buildingsCount)
        {
            // The roll is one of 101 values from 0.00 to 1.00, and the strict comparison means a
            // probability of 0.3 passes for rolls 0.00 to 0.29, which is 30 of the 101 outcomes.
            return Random.Range(0, 101) / 100f < GetSpawnHordeProbability(buildingsCount);
        }

        public float GetSpawnHordeProbability(int buildings)
        {
            // A negative count is treated as its magnitude.
            buildings = Mathf.Abs(buildings);
            float result = 0;
            // Ranges include their min and exclude their max, and the first match wins: with
            // ranges [0,5) and [5,10), 5 buildings use the second.
            var index = probabilityToSpawnHordeInTile.FindIndex(p => buildings >= p.minBuildingsCount && buildings < p.maxBuildingsCount);
            // When no range matches, only counts above the highest max get that range's
            // probability, and all others give 0.
            if (index < 0)
            {
                // Takes the range with the largest max; First throws here if the list is empty,
                // since FindIndex on an empty list also gives -1.
                var lastConfig =probabilityToSpawnHordeInTile.OrderByDescending(p => p.maxBuildingsCount).First();
                if(buildings > lastConfig.maxBuildingsCount) result = lastConfig.probability;
            }
            else
            {
                result = probabilityToSpawnHordeInTile[index].probability;
            }

            return result;
        }
    }
}
