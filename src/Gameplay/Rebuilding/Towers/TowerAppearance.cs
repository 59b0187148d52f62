/*
 * Drives the tower's visuals. One MaterialPropertyBlock feeds the _Grow shader value to the main
 * renderer and the optional shadow renderer to show construction and repair progress. The shadow
 * material is tinted red or restored to show placement validity. Showing or hiding the ruined view
 * also toggles the defence module's field-of-view display.
 */
using Gameplay.LevelOfDetail;
using UnityEngine;

namespace Gameplay.Rebuilding.Towers
{
    public class TowerAppearance : ValidateableObjectAppearance, ILodUser
    {
        [SerializeField]
        private MeshRenderer shadowMeshRenderer;

        [SerializeField]
        private StructureDefenceModule structureDefenceModule;

        private MaterialPropertyBlock _materialPropertyBlock;
        /// <summary>
        /// The property id is cached once for all towers, so setting the grow value needs no string
        /// lookup.
        /// </summary>
        private static readonly int s_grow = Shader.PropertyToID("_Grow");
        private Color _defaultShadowColor;
        private int curentLod;

        protected override void Awake()
        {
            base.Awake();
            _materialPropertyBlock = new MaterialPropertyBlock();
        }

        public void UpdateBuildingProgress(float value)
        {
            // Needs Awake to have created the property block first. The same block goes to both
            // renderers, so they grow in step.
            _materialPropertyBlock.SetFloat(s_grow, value);

            _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
            if (shadowMeshRenderer != null)
                shadowMeshRenderer.SetPropertyBlock(_materialPropertyBlock);
        }

        public void OnLodChanged(int lodLevel)
        {
            curentLod = lodLevel;
        }

        public override void MarkValid()
        {
            // Without a shadow renderer, neither validity marker does anything, and the base call
            // is skipped too.
            if (shadowMeshRenderer != null)
            {
                base.MarkValid();
                shadowMeshRenderer.material.color = _defaultShadowColor;
            }
        }

        public override void MarkInvalid()
        {
            if (shadowMeshRenderer != null)
            {
                base.MarkInvalid();
                shadowMeshRenderer.material.color = Color.red;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Captures the original shadow colour, which MarkValid restores after a red invalid
            // tint.
            if (shadowMeshRenderer != null)
                _defaultShadowColor = shadowMeshRenderer.material.color;
        }

        public override void ShowRuinedView()
        {
            base.ShowRuinedView();
            structureDefenceModule.DisableShowingFov();
        }

        public override void HideRuinedView()
        {
            base.HideRuinedView();
            structureDefenceModule.EnableShowingFov();
        }
    }
}
