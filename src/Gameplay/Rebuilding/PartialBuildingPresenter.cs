/*
 * Component that feeds a building's partial construction progress to its shader. Init stores the
 * gameplay building, the raw map building and the renderer. SetValue then writes the value into
 * the renderer material's adapting-progress float.
 */
using MapOperator.Runtime.MapObjects;
using Gameplay.Buildings;
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public class PartialBuildingPresenter : MonoBehaviour
    {
        [SerializeField]
        private float lenght;
        [Range(0, 360)]
        [SerializeField]
        private float rotationValue;
        [SerializeField]
        private float adaptingProgress;
        [SerializeField]
        private bool adaptationStyle;
        [SerializeField]
        private bool shouldUpdate;
        /// <summary>
        /// Shader property IDs are looked up once per instance, so SetFloat does not resolve the
        /// names on every call.
        /// </summary>
        private readonly int _buildingLengthID = Shader.PropertyToID("_Building_Length");
        private readonly int _rotationID = Shader.PropertyToID("_Rotation");
        private readonly int _adaptingProgressID = Shader.PropertyToID("_AdaptingProgress");
        private readonly int _adaptationStyleID = Shader.PropertyToID("_AdaptationStyle");
        private Gameplay.Buildings.Building _building;
        private MapOperator.Runtime.MapObjects.Building _rawBuilding;
        private MeshRenderer _meshRenderer;

        public void Init(Gameplay.Buildings.Building building,MapOperator.Runtime.MapObjects.Building rawBuilding, MeshRenderer meshRenderer)
        {
            _building = building;
            _rawBuilding = rawBuilding;
            _meshRenderer = meshRenderer;
        }

        public void SetValue(float partialValue)
        {
            // Reading .material gives this renderer its own material instance, so the value
            // affects only this building. Init must have run first, or _meshRenderer is null.
            _meshRenderer.material.SetFloat(_adaptingProgressID , partialValue);
        }
    }
}
