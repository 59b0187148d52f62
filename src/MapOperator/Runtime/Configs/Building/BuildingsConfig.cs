/*
 * Inspector settings for building generation: a default height, an outline simplification
 * tolerance, whether roof elements are made, and a minimum surface. Of these, only roof generation
 * and tolerance can be changed from code.
 */
using UnityEngine;

namespace MapOperator.Runtime.Configs.Building
{
    [CreateAssetMenu(menuName = "Configs/Map/Buildings", fileName = "BuildingsConfig")]
    public class BuildingsConfig : MapObjectsGeneratorConfig
    {
        [SerializeField] private float defaultHeight = 9f;
        [SerializeField] private float simplificationTolerance = 0.2f;
        [SerializeField] private bool roofElements = true;
        [SerializeField] private float minSurface = 4f;

        public float DefaultHeight => defaultHeight;
        public float SimplificationTolerance => simplificationTolerance;
        public bool RoofElements => roofElements;
        public float MinSurface => minSurface;

        public void SetRoofElementsGeneration(bool value) => roofElements = value;

        /// <summary>
        /// Negative tolerances are raised to zero.
        /// </summary>
        public void SetSimplificationTolerance(float value) => simplificationTolerance = Mathf.Max(0f, value);
    }
}
