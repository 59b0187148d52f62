using System;
using UnityEngine;

namespace MapOperator.Runtime.TileSelector
{
    /// <summary>
    /// One zoom layer of the tile selector: the tile zoom it shows, the view zoom range where its
    /// tiles are spawned and where it is visible, and how many extra tiles around the screen are
    /// loaded.
    /// </summary>
    [Serializable]
    public class TileZoomRange
    {
        public int tile = 15;
        public Vector2 zoomToGenerate = new Vector2(0f, 20f);
        public Vector2 zoomToVisibility = new Vector2(0f, 20f);
        public int downloadMargin = 1;
    }
}
