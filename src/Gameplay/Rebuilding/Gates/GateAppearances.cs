using Gameplay.Rebuilding.Towers;
using UnityEngine;

namespace Gameplay.Rebuilding.Gates
{
    /// <summary>
    /// Drives the gate's look through two material property blocks: the wall renderers receive the
    /// "_Grow" progress, and the construction renderers receive the same progress plus a tint. The
    /// tint is red when placement is invalid and the first construction renderer's original colour
    /// otherwise. In the ruined view the doors are hidden and the defence module's field-of-view
    /// display is turned off; HideRuinedView reverses both.
    /// </summary>
    public class GateAppearances : ValidateableObjectAppearance
    {
        [SerializeField] private Renderer[] _wallRenderers;
        [SerializeField] private Renderer[] _constructionRenderers;
        [SerializeField] private StructureDefenceModule structureDefenceModule; 

        private MaterialPropertyBlock _mpb;
        private MaterialPropertyBlock _constructionMpb;
        private Color _defaultConstructionColor;
        private static readonly int _growID = Shader.PropertyToID("_Grow");
        private static readonly int _colorID = Shader.PropertyToID("_Color");
            
        [SerializeField] private GameObject[] doors;

        protected override void Awake()
        {
            base.Awake();
            _mpb = new MaterialPropertyBlock();
            _constructionMpb = new MaterialPropertyBlock();
            // At least one construction renderer is needed, since the default tint is read from
            // the first one's material.
            _defaultConstructionColor = _constructionRenderers[0].material.color;
        }

        public void SetConstructionProgress(float progress)
        {
            // The property blocks exist only after Awake, so calls that arrive earlier do nothing.
            if (_mpb == null || _constructionMpb == null)
            {
                return;
            }

            _mpb.SetFloat(_growID, progress);
            _constructionMpb.SetFloat(_growID, progress);

            foreach (var wallRenderer in _wallRenderers)
                wallRenderer.SetPropertyBlock(_mpb);

            RefreshConstructionMpb();
        }

        public override void MarkValid()
        {
            base.MarkValid();
            
            if (_constructionMpb == null)
                return;

            _constructionMpb.SetColor(_colorID, _defaultConstructionColor);
            RefreshConstructionMpb();
        }

        public override void MarkInvalid()
        {
            base.MarkInvalid();
            
            if (_constructionMpb == null)
                return;

            _constructionMpb.SetColor(_colorID, Color.red);
            RefreshConstructionMpb();
        }

        /// <summary>
        /// Both progress and tint sit in one block, so every change reapplies the whole block to
        /// each construction renderer.
        /// </summary>
        private void RefreshConstructionMpb()
        {
            foreach (var renderer in _constructionRenderers)
                renderer.SetPropertyBlock(_constructionMpb);
        }

        public override void ShowRuinedView()
        {
            base.ShowRuinedView();
            
            for (int i = 0; i < doors.Length; i++)
            {
                doors[i].gameObject.SetActive(false);
            }
            
            structureDefenceModule.DisableShowingFov();
        }
        
        public override void HideRuinedView()
        {
            base.HideRuinedView();
            
            for (int i = 0; i < doors.Length; i++)
            {
                doors[i].gameObject.SetActive(true);
            }
            
            structureDefenceModule.EnableShowingFov();
        }
    }
}
