/*
 * Asset listing the ResearchData entries that ResearchController turns into runtime Research
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Research
{
    [CreateAssetMenu(fileName = "ResearchDataSet", menuName = "ScriptableObject/ResearchDataSet")]
    public class ResearchDataContainer : ScriptableObject
    {
        public IReadOnlyCollection<ResearchData> ResearchDatas => researchDatas;

        [SerializeField]
        private ResearchData[] researchDatas;
    }
}
