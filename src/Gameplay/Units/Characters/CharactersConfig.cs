/*
 * Shared tuning for characters: taunt sound, child draft, flying altitude, running away, corpse
 * lifetime, vehicle accuracy, child scale, age limits and a set of birth parameters. Birth factors
 * come as floor and ceiling pairs of a level with a parameter each, for morale, food stock,
 * quarters ratio and child-to-adult ratio.
 */
using FMODUnity;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Units.Characters
{
    [CreateAssetMenu(fileName = "CharactersConfig", menuName = "Configs/Gameplay/CharactersConfig")]
    public class CharactersConfig : Config
    {
        public EventReference TauntSoundReference;
        
        public CharacterDraft ChildDraft;
        
        public float flyingAltitude = 30f;
        public float runningAwayTime = 1200f;
        public float runningAwayDistance = 200f;
        public float deadBodyDisappearanceTime = 10f;
        /// <summary>
        /// CharacterFightHandler multiplies a character's accuracy by this value while it is in a
        /// vehicle. For example, 1.2 × 0.5 gives 0.6.
        /// </summary>
        public float chanceToHitModifierWhenInVehicle = 0.5f;

        /// <summary>
        /// Scale for child models, limited to between 0 and 1.
        /// </summary>
        [Range(0, 1f)] public float childModelScale = 0.66f;

        /// <summary>
        /// Age limits, in the same units as a character's age.
        /// </summary>
        public int adultAge = 12;
        public int oldAge = 60;
        
        public BornConfig bornConfig;
        
        [System.Serializable]
        public struct BornConfig
        {
            public float CitizensParam;
            
            public float MoraleInfluenceFloorLevel;
            public float MoraleInfluenceFloorParam;
            public float MoraleInfluenceCeilingLevel;
            public float MoraleInfluenceCeilingParam;
            
            public float FoodStockInfluenceFloorLevel;
            public float FoodStockInfluenceFloorParam;
            public float FoodStockInfluenceCeilingLevel;
            public float FoodStockInfluenceCeilingParam;
            
            public float QuartersRatioInfluenceFloorLevel;
            public float QuartersRatioInfluenceFloorParam;
            public float QuartersRatioInfluenceCeilingLevel;
            public float QuartersRatioInfluenceCeilingParam;
            
            /// <summary>
            /// Bounds on the number of citizens in a zone, used for child births.
            /// </summary>
            public float MinCitizensInZoneToChildrenBorn;
            public float MaxCitizensInZoneToChildrenBorn;
            
            public float TimeToBornAfterSunriseGTS;
            
            public float ChildToAdultRatioInfluenceFloorLevel;
            public float ChildToAdultRatioInfluenceFloorParam;
            public float ChildToAdultRatioInfluenceCeilingLevel;
            public float ChildToAdultRatioInfluenceCeilingParam;
        } 
    }
}
