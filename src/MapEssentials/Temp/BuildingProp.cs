/*
 * Sets per-renderer material floats such as night level and adapted colors through one
 * MaterialPropertyBlock. Each setter adds its value to the ones set before and reapplies the whole
 * block to the renderer.
 */
using UnityEngine;

namespace MapEssentials.Temp
{
    public class BuildingProp
    {
        private readonly MaterialPropertyBlock mpb;
        private readonly MeshRenderer meshRenderer;

        public BuildingProp(MeshRenderer meshRenderer)
        {
            this.meshRenderer = meshRenderer;
            mpb = new MaterialPropertyBlock();
        }

        public void SetMatNightProperty(float nightValue)
        {
            mpb.SetFloat(ColorSwitcher.nightPropertyId, nightValue);
            meshRenderer.SetPropertyBlock(mpb);
        }

        public void SetAdaptedColor(int colorId, float value)
        {
            mpb.SetFloat(colorId, value);
            meshRenderer.SetPropertyBlock(mpb);
        }
    }
}
