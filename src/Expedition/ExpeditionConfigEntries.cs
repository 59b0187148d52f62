/*
 * Serializable config rows for expeditions: horde chance per building count range, horde type
 * weights, and occurrence thresholds per POI archetype.
 */
namespace Expedition
{
    using Expedition.Markers;
    using Gameplay.ObjectOnMap.POI;
    using System;
    using UnityEngine;

    [Serializable]
    public struct HordeInTileProbability
    {
        public int minBuildingsCount;
        public int maxBuildingsCount;
        /// <summary>
        /// The Range attribute limits Inspector input to 0 through 1.
        /// </summary>
        [Range(0f, 1f)] public float probability;
    }

    [Serializable]
    public struct HordeTypeProbability
    {
        public string type;
        [Range(0f, 1f)] public float probability;
    }

    [Serializable]
    public struct PoiArchetypeTresholds
    {
        public PoiArchetype PoiArchetype;
        public int OccurenceTreshold;
    }
}
