/*
 * Places tiles in the grid from a pool of 800 prebuilt tiles. Spawning takes a pooled tile,
 * positions it relative to its zoom level's move offset, and registers it with that level;
 * destroying unregisters the tile and returns it to the pool. Init must run before either call.
 */
using MapOperator.Runtime.Geography.Coordinates;
using MapTiler;
using MapTiler.TileValidation.Requirement;
using UnityEngine;

public class TileSpawner : MonoBehaviour
{
    [SerializeField] private TilerTile tilerTileTemplate;
    [SerializeField] private TilesGridController gridController;
    [SerializeField] private RectTransform poolContainer;

    private TilesPool _pool;

    public void Init()
    {
        _pool = new TilesPool(800, tilerTileTemplate, poolContainer, gridController.layers);
    }

    public TilerTile SpawnTile(GoogleGeoTileCoordinate coordinate)
    {
        // The offset is the tile's world position at its zoom level minus that level's current
        // move offset.
        Vector2 offset = gridController.TilesManager.GetTiles(coordinate.Zoom).GetTileWorldPosition(
            coordinate.Tx,
            coordinate.Ty, 1.0f) - gridController.TilesManager.GetTiles((coordinate.Zoom)).GetMoveOffset() ;
                
        TilerTile tile = _pool.SpawnFromPool(coordinate);
        tile.Init(gridController.TileSize, offset, coordinate);
        gridController.TilesManager.GetTiles(coordinate.Zoom).AddTile(tile);
        return tile;
    }

    public void DestroyTile(TilerTile tile)
    {
        gridController.TilesManager.GetTiles(tile.Zoom).RemoveTile(tile);
        tile.Destroy();
        _pool.DestroyFromPool(tile);
    }
}
