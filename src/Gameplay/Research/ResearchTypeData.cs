/*
 * Asset describing one research tree: its ID, the group it belongs to, its icon, its root node,
 * whether it starts unlocked and whether GetDefaultResearchType picks it for its group.
 */
using UnityEngine;

namespace Gameplay.Research
{
    [CreateAssetMenu(fileName = "ResearchType", menuName = "SELROZO/ResearchTypeData")]
    public class ResearchTypeData : ScriptableObject
    {
        public ResearchTypeID ResearchType => researchType;
        public ResearchGroup ResearchGroup => researchGroup;
        public Sprite ResearchTypeIcon => researchTypeIcon;
        public ResearchData RootResearchData => rootResearchData;
        /// <summary>
        /// Read twice: ResearchType unlocks itself from this flag, and ResearchController.Start
        /// unlocks the root research if it is locked.
        /// </summary>
        public bool StartUnlocked => startUnlocked;
        public bool DefaultDisplay => defaultDisplay;

        [SerializeField]
        private ResearchTypeID researchType;
        [SerializeField]
        private ResearchGroup researchGroup;
        [SerializeField]
        private string nameTranslationKey;
        [SerializeField]
        private Sprite researchTypeIcon;
        [SerializeField]
        private ResearchData rootResearchData;
        [SerializeField]
        private bool startUnlocked;
        [SerializeField]
        private bool defaultDisplay;

        public string GetName()
        {
            return Language.LEManager.Get(nameTranslationKey);
        }
    }
}
