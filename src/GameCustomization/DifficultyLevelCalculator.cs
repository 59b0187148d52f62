/*
 * Turns three slider positions into one of five difficulty levels: people and resources lower the
 * difficulty, and hordes raise it.
 */
using UnityEngine;

namespace GameCustomization
{
    public static class DifficultyLevelCalculator
    {
        private const int SlidersCount = 3;
        private const int MinDifficultyLevel = (int) DifficultyLevel.VeryEasy;
        private const int MaxDifficultyLevel = (int) DifficultyLevel.VeryHard;
        
        public enum DifficultyLevel
        {
            VeryEasy = 0,
            Easy = 1,
            Medium = 2,
            Hard = 3,
            VeryHard = 4
        }
        
        public static DifficultyLevel Get(int peopleSliderValue, int resourcesSliderValue, int hordeSliderValue)
        {
            // Example: people 1, resources 2 and hordes 3 give (3 + 2 + 3) / 3 = 2.67, which
            // rounds to 3, Hard. The clamp keeps out-of-range sliders between VeryEasy and
            // VeryHard.
            float level = (MaxDifficultyLevel - peopleSliderValue + (MaxDifficultyLevel - resourcesSliderValue) + hordeSliderValue) / (float)SlidersCount;
            return (DifficultyLevel) Mathf.Clamp(Mathf.RoundToInt(level), MinDifficultyLevel, MaxDifficultyLevel);
        }
    }
}
