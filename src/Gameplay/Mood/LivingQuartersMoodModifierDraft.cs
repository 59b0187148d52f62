/*
 * Asset holding the living-quarters mood tables: a modifier for each accommodation level, and
 * description ranges keyed by an upper modifier bound.
 */
using UnityEngine;

namespace Gameplay.Mood
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Mood/LivingQuartersModifier", fileName = "LivingQuartersDraft", order = 1)]
    public class LivingQuartersMoodModifierDraft : MoodModifierDraft
    {
        [System.Serializable]
        public struct AccommodationLevelModifier
        {
            public int accommodationLevel;
            public float moodModifier;
        }

        [System.Serializable]
        public struct ModifierRange
        {
            public float modifierMax;
            public string descriptionTranslationKey;
        }

        /// <summary>
        /// Entries are looked up by their level, not by index, so their order here does not matter.
        /// </summary>
        public AccommodationLevelModifier[] accommodationMoodModifiers;

        public ModifierRange[] modifierRanges;

        /// <summary>
        /// Linear search by accommodationLevel; on duplicates the first matching entry wins, and an
        /// unlisted level contributes 0.
        /// </summary>
        public float GetModifier(int accommodationLevel)
        {
            for (int i = 0; i < accommodationMoodModifiers.Length; i++)
            {
                if (accommodationLevel == accommodationMoodModifiers[i].accommodationLevel)
                {
                    return accommodationMoodModifiers[i].moodModifier;
                }
            }

            return 0;
        }
    }
}
