/*
 * Greenhouse variant of the farmland appearance that also drives an optional shadow renderer.
 * Build progress reaches both renderers through one shared property block, and the valid and
 * invalid tints reach the shadow too.
 */
using UnityEngine;

namespace Gameplay.Rebuilding.Farmlands
{
    public class GreenhouseAppearance : FarmlandAppearance
    {
        [SerializeField] private MeshRenderer shadowMeshRenderer;

        private MaterialPropertyBlock _materialPropertyBlock;
        private Color _defaultShadowColor;

        /// <summary>
        /// Replaces the base Awake with Initialize plus creation of the property block that
        /// SetBuildingProgress writes into.
        /// </summary>
        protected override void Awake()
        {
            Initialize();
            _materialPropertyBlock = new MaterialPropertyBlock();
        }

        internal override void SetBuildingProgress(float progress)
        {
            _materialPropertyBlock.SetFloat(Grow, progress);
            _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
            if (shadowMeshRenderer != null)
                shadowMeshRenderer.SetPropertyBlock(_materialPropertyBlock);
        }

        /// <summary>
        /// Without a shadow renderer this does nothing, not even the base marking. With one, the
        /// shadow gets back the color cached by Initialize.
        /// </summary>
        public override void MarkValid()
        {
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

        public override void ShowRuinedView()
        {
            meshFilter.mesh = ruinMesh;
            _meshRenderer.material = ruinMaterial;
        }

        public override void HideRuinedView()
        {
            meshFilter.mesh = regularMesh;
            _meshRenderer.material = regularMaterial;
        }

        /// <summary>
        /// Caches the shadow's starting color so that MarkValid can restore it after MarkInvalid
        /// tints it red.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            if (shadowMeshRenderer != null)
                _defaultShadowColor = shadowMeshRenderer.material.color;
        }
    }

}
