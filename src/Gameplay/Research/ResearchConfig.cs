/*
 * Holds designer-set values for the research tree as a config asset: colours for each research
 * state and background, line width and level spacing for tree drawing, limits on children and
 * depth, icons, and translation keys for the technology and laws category names. The two getters
 * turn those keys into display text through LEManager.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Language;
using Sirenix.OdinInspector;

namespace Gameplay.Research
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Research", fileName = "ResearchConfig")]
    public class ResearchConfig : Config
    {
        public Color lockedColor;
        public Color unlockedColor;
        public Color beingResearchedColor;
        public Color completedColor;

        public Color treeLineColor;
        public Color defaultResearchBackgroundColor;
        public Color unavailableResearchBackgroundColor;

        /// <summary>
        /// The Range attributes limit only the inspector slider, from 1 to 10 for line width and
        /// from 50 to 200 for level distance; values set in code are not clamped.
        /// </summary>
        [Range(1, 10)] public int treeLineWidth;
        [Range(50, 200)] public int treeLevelDistance;
        
        public int maxNumberOfChildren;
        public int maxTreeDepth;

        public Sprite technologyIcon;
        public string technologyNameTranslationKey;
        
        public Sprite lawsIcon;
        public string lawsNameTranslationKey;

        //Scientific materials
        public float scientificMaterialsTotalProductionTime;
        public Sprite scientificMaterialsIcon;

        /// <summary>
        /// Resolves the stored key through LEManager.Get, passing false as its second argument.
        /// </summary>
        public string GetTechnologyName()
        {
            return LEManager.Get(technologyNameTranslationKey, false);
        }

        public string GetLawsName()
        {
            return LEManager.Get(lawsNameTranslationKey, false);
        }
    }
}
