/*
 * Fades one fog-of-war square to zero opacity over timeForHide seconds, while fading in the facing
 * edge strips of its neighbours, then deactivates itself. Hide advances by Time.deltaTime per
 * call, so it is driven frame by frame from FogTileSide.HideTileWithSide until done. Init must run
 * first to cache the material and default opacity and to clear its four edge strips. All four
 * neighbour links are dereferenced, so each must be set.
 */
using UnityEngine;

public class FogTile : MonoBehaviour
{
    [SerializeField]
    private FogTileSide leftSide;

    [SerializeField]
    private FogTileSide rightSide;

    [SerializeField]
    private FogTileSide bottomSide;

    [SerializeField]
    private FogTileSide upSide;

    public FogTile leftTile;
    public FogTile rightTile;
    public FogTile bottomTile;
    public FogTile upTile;

    private float defaultOpacity;
    private Material surfaceMaterial;
    private string fogOpacityPropertyName = "_FogOpacity";

    private bool hided;

    /// <summary>
    /// Fade length in seconds; elapsed grows by Time.deltaTime on each Hide call.
    /// </summary>
    private float timeForHide = 1f;
    private float elapsed;

    public void Init()
    {
        TryGetComponent(out MeshRenderer meshRenderer);
        // Needs a MeshRenderer on the same object; Renderer.material gives this tile its own
        // material instance, so opacity changes stay on this tile.
        surfaceMaterial = meshRenderer.material;

        defaultOpacity = surfaceMaterial.GetFloat(fogOpacityPropertyName);

        // Each strip starts transparent and is restored to its default when the neighbour beside
        // it hides.
        leftSide.Init(fogOpacityPropertyName, 0f);
        rightSide.Init(fogOpacityPropertyName, 0f);
        bottomSide.Init(fogOpacityPropertyName, 0f);
        upSide.Init(fogOpacityPropertyName, 0f);
    }

    internal void Hide(FogTileSide fogTileSide)
    {
        if (hided)
        {
            return;
        }

        if (elapsed < timeForHide)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / timeForHide;

            // The neighbour on the triggering side is skipped. Each other neighbour's facing strip
            // fades in with t, so 0.25 s into a 1 s fade puts the strip at a quarter of its
            // default while this tile is at three quarters.
            if (fogTileSide != leftSide)
            {
                leftTile.rightSide.LerpToDefaultOpacity(t);
            }

            if (fogTileSide != rightSide)
            {
                rightTile.leftSide.LerpToDefaultOpacity(t);
            }

            if (fogTileSide != bottomSide)
            {
                bottomTile.upSide.LerpToDefaultOpacity(t);
            }

            if (fogTileSide != upSide)
            {
                upTile.bottomSide.LerpToDefaultOpacity(t);
            }

            surfaceMaterial.SetFloat(fogOpacityPropertyName, Mathf.Lerp(defaultOpacity, 0f, t));
        }
        else
        {
            // Final call: snap to exact values, mark done and deactivate; elapsed is reset, but
            // hided keeps later calls out.
            surfaceMaterial.SetFloat(fogOpacityPropertyName, 0f);

            if (fogTileSide != leftSide)
            {
                leftTile.rightSide.SetDefaultOpacityInstant();
            }

            if (fogTileSide != rightSide)
            {
                rightTile.leftSide.SetDefaultOpacityInstant();
            }

            if (fogTileSide != bottomSide)
            {
                bottomTile.upSide.SetDefaultOpacityInstant();
            }

            if (fogTileSide != upSide)
            {
                upTile.bottomSide.SetDefaultOpacityInstant();
            }

            hided = true;

            gameObject.SetActive(false);
            elapsed = 0f;
        }
    }

    private void SetDefaultOpacityForSide(FogTileSide side)
    {
        side.SetDefaultOpacityInstant();
    }
    
    /// <summary>
    /// Removes the fog at once with no fade and shows all four neighbours' facing strips at their
    /// default opacity.
    /// </summary>
    internal void CutTileForSquadOnSpawn()
    {
        leftTile.SetDefaultOpacityForSide(leftTile.rightSide);
        rightTile.SetDefaultOpacityForSide(rightTile.leftSide);
        bottomTile.SetDefaultOpacityForSide(bottomTile.upSide);
        upTile.SetDefaultOpacityForSide(upTile.bottomSide);
        hided = true;
        gameObject.SetActive(false);
    }
}
