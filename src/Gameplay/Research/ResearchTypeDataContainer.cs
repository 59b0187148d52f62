/*
 * Asset listing every research tree, with lookup by type ID and the depth of a tree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Research
{
    [CreateAssetMenu(fileName = "ResearchTypeSet", menuName = "ScriptableObject/ResearchTypeSet")]
    public class ResearchTypeDataContainer : ScriptableObject
    {
        public IReadOnlyCollection<ResearchTypeData> ResearchTypes => researchTypes;

        [SerializeField]
        private ResearchTypeData[] researchTypes;

        /// <summary>
        /// Linear search that returns null when no entry has the ID.
        /// </summary>
        public ResearchTypeData GetResearchTypeDataByType(ResearchTypeID researchType)
        {
            foreach (ResearchTypeData researchTypeData in researchTypes)
            {
                if (researchTypeData.ResearchType == researchType)
                {
                    return researchTypeData;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts the root as level 1, so a lone root gives 1 and a root with a chain of two
        /// children gives 3.
        /// </summary>
        public int GetTreeDepth(ResearchTypeID researchTypeId)
        {
            return GetResearchTypeDataByType(researchTypeId).RootResearchData.GetSubTreeDepth(1);
        }
    }
}
