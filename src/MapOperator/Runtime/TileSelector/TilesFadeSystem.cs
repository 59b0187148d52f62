/*
 * Looks up the layer for a grid's zoom and turns that layer's game object on or off to match the
 * grid's visible flag.
 */
using MapOperator.Runtime.TileSelector.Grid;

namespace MapOperator.Runtime.TileSelector
{
    /// <summary>
    /// Shows or hides a zoom layer to match its grid's visibility.
    /// </summary>
    public class TilesFadeSystem
    {
        private readonly TileLayers _layers;

        public float FadeInDuration { get; }
        public float FadeOutDuration { get; }

        public TilesFadeSystem(TileLayers layers, float fadeInDuration, float fadeOutDuration)
        {
            _layers = layers;
            FadeInDuration = fadeInDuration;
            FadeOutDuration = fadeOutDuration;
        }

        public void FadeLayer(TileGrid grid)
        {
            // If there is no layers object, or no layer for that zoom, nothing changes and no
            // error is raised.
            var layer = _layers != null ? _layers.GetLayer(grid.Zoom) : null;
            if (layer != null)
            {
                layer.gameObject.SetActive(grid.IsVisible);
            }
        }
    }
}
