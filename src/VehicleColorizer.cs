/*
 * Sets a night value on one mesh renderer through a material property block, so the shared
 * material stays unmodified. Init must run first.
 */
using UnityEngine;

public class VehicleColorizer : MonoBehaviour
{
    private MaterialPropertyBlock mpb;
    private MeshRenderer meshRenderer;

    public void Init(MeshRenderer meshRenderer)
    {
        mpb = new MaterialPropertyBlock();
        this.meshRenderer = meshRenderer;
    }

    internal void SetMatNightProperty(float nightValue)
    {
        // Before Init, both the renderer and the property block are null, so this check makes the
        // call a no-op.
        if (meshRenderer == null)
            return;

        mpb.SetFloat(ColorSwitcher.nightPropertyId, nightValue);
        meshRenderer.SetPropertyBlock(mpb);
    }
}
