/*
 * An edge strip of a fog tile. Init caches the strip's own material instance and default opacity,
 * then applies a start value; FogTile passes 0. HideTileWithSide is called per frame and fades the
 * strip to 0 over timeToHideSide seconds while driving its tile's Hide. Neighbouring tiles restore
 * the strip through the opacity setters.
 */
using UnityEngine;

public class FogTileSide : MonoBehaviour
{
    [SerializeField] private FogTile fogTile;

    [SerializeField] private MeshRenderer meshRenderer;

    public Material material;

    private float defaultOpacity;

    private string fogOpacityName;

    private float elapsed;
    
    private bool hided;

    private float timeToHideSide = 1f;
    
    
    public void Init(string fogOpacityPropertyName, float value)
    {
        material = meshRenderer.material;
        fogOpacityName = fogOpacityPropertyName;
        defaultOpacity = material.GetFloat(fogOpacityPropertyName);
        SetOpacityInstant(value);
    }

    private void SetOpacityInstant(float value)
    {
        material.SetFloat(fogOpacityName, value);
    }

    internal void SetDefaultOpacityInstant()
    {
        SetOpacityInstant(defaultOpacity);
    }

    internal void HideTileWithSide()
    {
        // The owning tile advances on every call, even after this strip is done; Hide returns
        // early once the tile itself is hidden.
        fogTile.Hide(this);
        if (hided)
        {
            return;
        }

        if (elapsed < timeToHideSide)
        {
            elapsed += Time.deltaTime;
            material.SetFloat(fogOpacityName, Mathf.Lerp(defaultOpacity, 0f, elapsed / timeToHideSide));
        }
        else
        {
            material.SetFloat(fogOpacityName, 0f);
            hided = true;
            elapsed = 0f;
        }
    }

    /// <summary>
    /// Used by a neighbouring tile as it fades; t of 0 is transparent and 1 is this strip's
    /// default.
    /// </summary>
    internal void LerpToDefaultOpacity(float t)
    {
        material.SetFloat(fogOpacityName, Mathf.Lerp(0f, defaultOpacity, t));
    }
}
