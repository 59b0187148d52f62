/*
 * Tunable values for immigrant spawning, stored as a config asset. The four chance fields are
 * relative weights rather than probabilities that must sum to one, and the flexibility multiplier
 * scales both the spawn weights and the passive spawn threshold by town size.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Immigrants
{
    [CreateAssetMenu(menuName = "Selrozo/Immigrants/Settings", fileName = nameof(ImmigrantsSettings))]
    public class ImmigrantsSettings : Config
    {
        /// <summary>
        /// Negative threshold, in gameplay seconds, that ImmigrantsSpawner's countdown must fall
        /// below, after it is divided by the flexibility multiplier, to spawn without a broadcast.
        /// </summary>
        public float CooldownToSpawn = -30 * 60;
        /// <summary>
        /// The countdown is reset to this value after a passive spawn and after every broadcast
        /// outcome.
        /// </summary>
        public float Cooldown = 10 * 60;
        public float DistanceToDetect = 20f;
        [Range(0, 1)] public float ChanceForNothing = .2f;
        [Range(0, 1)] public float ChanceToSpawnImmigrantsNoTransmission = .3f;
        [Range(0, 1)] public float ChanceToSpawnImmigrantsWithTransmission = .2f;
        [Range(0, 1)] public float ChanceToStartEvent = .2f;
        [Range(0, 1)] public float MaxIncrease = .15f; // 15%
        [Range(0, 1)] public float MinPercentagePopulation = .05f; //5%
        [Range(0, 1)] public float MaxPercentagePopulation = .1f; //10%
        [Range(0, 1)] public float CdBoosterA = .5f;
        [Range(0, 1)] public float CdBoosterB = 1f;
        public int MaxCitizensCountedAsBaseForImmigrantsSpawner = 300;
        
        [Range(0, 2)] public float MaxCitizenshipFlexibilityMultiplierForImmigrantsGroups = 1;
        [Range(0, 2)] public float MinCitizenshipFlexibilityMultiplierForImmigrantsGroups = .1f;

        public float AParamOfCitizenshipFlexibilityMultiplierForImmigrantsGroupsLinearFunction = -.00225f;
        public float BParamOfCitizenshipFlexibilityMultiplierForImmigrantsGroupsLinearFunction = 1.225f;

        public float GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(int citizensCount)
        {
            // A linear falloff clamped to the min and max fields; with the defaults, 0 citizens
            // give 1.225, which is clamped to 1, 200 give 0.775, and 500 or more give 0.1.
            return Mathf.Clamp(
                AParamOfCitizenshipFlexibilityMultiplierForImmigrantsGroupsLinearFunction * citizensCount +
                BParamOfCitizenshipFlexibilityMultiplierForImmigrantsGroupsLinearFunction,
                MinCitizenshipFlexibilityMultiplierForImmigrantsGroups,
                MaxCitizenshipFlexibilityMultiplierForImmigrantsGroups);
        }
        
        public float GetTotalChance()
        {
            // A plain unweighted sum; ImmigrantsController.TrySpawn builds its own total with the
            // multiplier applied.
            var totalChance = ChanceForNothing + ChanceToSpawnImmigrantsNoTransmission +  
                              ChanceToSpawnImmigrantsWithTransmission + ChanceToStartEvent;
            return totalChance;
        }
    }
}
