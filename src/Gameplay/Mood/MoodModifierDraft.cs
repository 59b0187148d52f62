/*
 * Designer asset describing one mood modifier type. MoodController.AddModifier turns it into a
 * MoodModifier.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Gameplay.Mood
{
    [
        CreateAssetMenu(
            menuName = "Configs/Gameplay/Mood/MoodModifier", 
            fileName = "MoodModifierDraft", 
            order = 0
            )
    ]
    public class MoodModifierDraft : ScriptableObject
    {
        [SerializeField] [LabelText("Modifier Id")] [LabelWidth(150)] [BoxGroup("Mood Modifier Options")]
        private string _moodModifierId;
        /// <summary>
        /// Consumed in hours (DayLengthInSeconds / 24) by MoodModifier.SubtractTime. A value of 0
        /// or less makes the modifier permanent.
        /// </summary>
        [SerializeField] [LabelText("Duration Time GTH")] [LabelWidth(150)] [BoxGroup("Mood Modifier Options")]
        private float _durationTimeGTH;
        /// <summary>
        /// Added to mood at full strength when created, then decayed toward 0.
        /// </summary>
        [SerializeField] [LabelText("Initial Value")] [LabelWidth(150)] [BoxGroup("Mood Modifier Options")]
        private float _initialValue;
        /// <summary>
        /// When set, the initial value is split across the current citizen count.
        /// </summary>
        [SerializeField] [LabelText("Divide by citizens count")] [LabelWidth(150)] [BoxGroup("Mood Modifier Options")]
        private bool _divideByCitizensCount;
        /// <summary>
        /// Leaving this empty gives the modifier an empty description.
        /// </summary>
        [SerializeField] [LabelText("Default description translation key")] [LabelWidth(250)] [BoxGroup("Mood Modifier Options")]
        private string _defaultDescriptionTranslationKey;

        public string MoodModifierId => _moodModifierId;
        public float DurationTimeGTH => _durationTimeGTH;
        public float InitialValue => _initialValue;
        public bool DivideByCitizensCount => _divideByCitizensCount;
        public string DefaultDescriptionTranslationKey => _defaultDescriptionTranslationKey;
    }
}
