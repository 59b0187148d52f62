/*
 * Tints a structure's mesh renderer red when invalid and restores the color captured at Awake when
 * valid. Each step is skipped when there is no renderer.
 */
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public class ValidateableObjectAppearance : ValidatableAppearance
    {

        protected virtual void Awake()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
            // Reading .material gives the renderer its own material instance, so the tint affects
            // only this object.
            if (_meshRenderer != null)
                _defaultColor = _meshRenderer.material.color;
        }

        public override void MarkValid()
        {
            if (_meshRenderer != null)
                _meshRenderer.material.color = _defaultColor;
        }

        public override void MarkInvalid()
        {
            if (_meshRenderer != null)
                _meshRenderer.material.color = Color.red;
        }
    }
}
