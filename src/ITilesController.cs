/*
 * Tile zoom setting and lookup of the center tile at a zoom.
 */
using UnityEngine;

public interface ITilesController
{
    int TileZoom { get; set; }
    Vector2Int GetCenterTileCoordinate(int zoom);
}
