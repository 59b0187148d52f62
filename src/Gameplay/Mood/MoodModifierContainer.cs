/*
 * Asset listing every mood modifier draft. MoodCanvas uses it to create one row per modifier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Mood
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Mood/MoodModifiersContainer", fileName = "MoodModifiersContainer", order = 0)]
    public class MoodModifierContainer : ScriptableObject
    {
        [SerializeField] private MoodModifierDraft[] moodModifierDrafts;
        
        public IReadOnlyCollection<MoodModifierDraft> MoodModifierDrafts => moodModifierDrafts;

        /// <summary>
        /// Ids come out in draft order, and any duplicate ids are kept.
        /// </summary>
        public string[] GetModifiersIds()
        {
            var ids = new string[moodModifierDrafts.Length];
            
            for (int i = 0; i < moodModifierDrafts.Length; i++)
            {
                ids[i] = moodModifierDrafts[i].MoodModifierId;
            }

            return ids;
        }

    }
}
