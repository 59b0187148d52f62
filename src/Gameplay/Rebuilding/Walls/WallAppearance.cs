/*
 * Drives a wall's visuals from its construction state. A shared _Grow shader value on the main and
 * shadow materials shows build progress from 0 to 1, and particles play only while progress is
 * strictly between 0 and 1. When marked invalid, the shadow material turns red. Initialize records
 * the shadow's starting color so MarkValid can restore it.
 */
using UnityEngine;

namespace Gameplay.Rebuilding.Walls
{
    public class WallAppearance : ValidateableObjectAppearance
    {
        /// <summary>
        /// Cached shader property ID for the grow amount, looked up once and used for both
        /// materials.
        /// </summary>
        private static readonly int Grow = Shader.PropertyToID("_Grow");
        [SerializeField] private GameObject buildingArea;
        [SerializeField] private ParticleSystem particle;
        [SerializeField] private MeshRenderer shadowMeshRenderer;
        
        private Color _defaultShadowColor;

        public void EnableBuildAppearance()
        {
            // Hides the building area object and starts both materials at grow 0.
            buildingArea.SetActive(false);
            _meshRenderer.material.SetFloat(Grow, value: 0f);
            shadowMeshRenderer.material.SetFloat(Grow, value: 0f);
        }

        public void SetBuildProgress(float progress)
        {
            // Progress is ignored until both renderers exist.
            if (_meshRenderer == null || shadowMeshRenderer == null) return;
            
            if (progress > 0f && progress < 1f)
            {
                ParticlePlay();
            }
            else
            {
                ParticleStop();
            }
            
            _meshRenderer.material.SetFloat(Grow, progress);
            shadowMeshRenderer.material.SetFloat(Grow, progress);

            if (progress >= 1)
            {
                outline.SetColor(2);
            }
        }

        public void ParticlePlay()
        {
            if(particle == null) return;

            // Skips Play while already playing, so repeated progress updates do not restart the
            // effect.
            if (particle.isPlaying) return;
            particle.Play();
        }

        public void ParticleStop()
        {
            if(particle == null) return;
            
            particle.Stop(); 
        }

        public override void MarkValid()
        {
            // With no shadow renderer the base marking is skipped as well.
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
            _defaultShadowColor = shadowMeshRenderer.material.color;
        }

        public override void ShowRuinedView()
        {
            base.ShowRuinedView();
            shadowMeshRenderer.gameObject.SetActive(false);
        }

        public override void HideRuinedView()
        {
            base.HideRuinedView();
            shadowMeshRenderer.gameObject.SetActive(true);
        }
    }
}
