/*
 * Config asset with the mood scale (maximum, starting value, ordered levels with worker efficiency
 * changes) and the set of mood modifier drafts, looked up by id.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Mood
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Mood/Mood",
      fileName = "MoodConfig", order = 0)]
    public class MoodConfig : Config
    {
        [System.Serializable]
        public struct MoodLevel
        {
            public string moodLevelTranslationKey;
            public string moodLevelDescriptionTranslationKey;
            public float moodLevelMaxMood;
            public float workersEfficiencyChange;
        }
        
        public float maxMood;
        public float initialMood;

        public MoodLevel[] moodLevels;
        
        public MoodModifierContainer moodModifiers;

        /// <summary>
        /// Returns the first draft whose MoodModifierId equals the given id, or null when none
        /// does, so callers must handle a missing modifier.
        /// </summary>
        public MoodModifierDraft GetMoodModifierDraft(string modifierId)
        {
            foreach (var draft in moodModifiers.MoodModifierDrafts)
            {
                if (draft.MoodModifierId == modifierId)
                {
                    return draft;
                }
            }

            return null;
        }
    }
}
