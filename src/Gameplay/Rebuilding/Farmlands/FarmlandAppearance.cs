/*
 * Draws a farmland as a flat quad mesh built in code, sized to FarmlandSize with a matching box
 * collider. It drives the shader properties that Farmland sets at each step: validity colour,
 * depth test, construction progress, damage and wheat growth. Awake gives the wheat particles
 * their own material copy, so growth on one farmland leaves the others alone.
 */
using MapOperator.Runtime.Utils.Mesh;
using UI.MapIcons;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Rebuilding.Farmlands
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(BoxCollider))]
    public class FarmlandAppearance : ValidateableObjectAppearance
    {
        [SerializeField] protected MeshFilter _meshFilter;
        [SerializeField] protected BoxCollider _boxCollider;
        [SerializeField] protected StructureIcon StructureIcon;
        [SerializeField] protected ParticleSystemRenderer _wheatParticleRenderer;

        [SerializeField] protected bool showIcon;
        
        private static readonly int Color = Shader.PropertyToID("_Color");
        private static readonly int Progress = Shader.PropertyToID("_AdaptingProgress");
        protected static readonly int Grow = Shader.PropertyToID("_Grow");
        private static readonly int ZTest = Shader.PropertyToID("_ZTestAlways");
        private static readonly int Damaged = Shader.PropertyToID("_Damaged");

        
        /// <summary>
        /// Unity editor callback that fills the component references when the component is added or
        /// reset.
        /// </summary>
        private void Reset()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            _meshFilter = GetComponent<MeshFilter>();
            _boxCollider = GetComponent<BoxCollider>();
        }

        protected override void Awake()
        {
            base.Awake();
            _wheatParticleRenderer.material = new Material(_wheatParticleRenderer.material);
            // The collider matches the quad on X and Z and is 2 units tall.
            _boxCollider.size = new Vector3(FarmlandsController.FarmlandSize, 2f, FarmlandsController.FarmlandSize);
            CreateMesh();
        }

        protected void Start()
        {
            // The icon stays hidden until OnFarmlandPlaced shows it, and only when showIcon is
            // set.
            StructureIcon.SetActive(false);
        }
        public void CreateMesh()
        {
            var mesh = GetMeshDraft().ToMesh(true,true,true);
            _meshFilter.mesh = mesh;
            _meshFilter.sharedMesh = mesh;
            
            _meshRenderer.UpdateGIMaterials();
        }

        /// <summary>
        /// For a FarmlandSize of 30, the corners sit at ±15 on X and Z at height 0. They are passed
        /// as v0, v2, v3, v1 so the four points go around the edge in order.
        /// </summary>
        private MeshDraft GetMeshDraft()
        {
            var size = FarmlandsController.FarmlandSize * 0.5f;
            
            // Left x Up x Forward
            var v0 = new Vector3(-size, 0f, size);
            var v1 = new Vector3(-size, 0f, -size);
            var v2 = new Vector3(size, 0f, size);
            var v3 = new Vector3(size, 0f, -size);

            return MeshDraft.Quad(v0, v2, v3, v1, true);
        }
        
        public void UpdateColor(bool valid)
        {
            // Red marks an invalid position; valid positions get the default colour back.
            _meshRenderer.material.SetColor(Color, valid ? _defaultColor : UnityEngine.Color.red);
        }

        public void OnFarmlandPlaced()
        {
            // Once placed, the _ZTestAlways property is set to CompareFunction.Less.
            _meshRenderer.material.SetInt(ZTest,(int)UnityEngine.Rendering.CompareFunction.Less);
            outline.EnableOutline();
            if (!showIcon) return;
            StructureIcon.DeactivateOnLodLevel(1f);
            StructureIcon.SetActive(true);
        }
        
        public void OnFarmlandBuilt()
        {
            if (showIcon)
            {
                StructureIcon.OnStructureCompleted();
            }
            SetBuildingProgress(1f);
        }
        
        internal virtual void SetBuildingProgress(float progress)
        {
            // The null guard lets Farmland call this before the renderer reference is set.
            if (_meshRenderer == null) return;
            _meshRenderer.material.SetFloat(Progress, progress);
        }

        public void SetWheatGrowth(float value)
        {
            // Out-of-range progress is clamped, so 1.3 becomes 1 and -0.2 becomes 0.
            _wheatParticleRenderer.material.SetFloat(Grow, Mathf.Clamp01(value));
        }

        public override void ShowRuinedView()
        {
            // The Damaged flag is 1 for the ruined look and 0 to restore it.
            _meshRenderer.material.SetInt(Damaged,1);
        }

        public override void HideRuinedView()
        {
            _meshRenderer.material.SetInt(Damaged,0);
        }
    }
}
