/*
 * Generator config holding named subgrade layers, each pairing a material with a vertical position
 * for that layer.
 */
using MapOperator.Runtime.Configs;
using UnityEngine;

namespace MapEssentials.Generators.Configs
{
    public class SubgradeGeneratorConfig : GeneratorConfig
    {
        public SubGrade[] SubGrades;

        [System.Serializable]
        public struct SubGrade
        {
            public string Name;
            public Material Material;
            public float VerticalPosition;
        }
    }
}
