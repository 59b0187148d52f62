/*
 * Decides whether a tile sits on land enclosed by water. It lays a square grid of side 2*ttl+1
 * around the tile and downloads stats for every grid tile. Tiles whose water landusage area
 * exceeds 0.9 are marked as water, and non-water tiles are then flood-filled from the center in
 * eight directions. If the fill reaches any edge cell, land continues outward and the result is
 * false; if it stays enclosed, the result is true. Control runs CheckArea, then DownloadTiles,
 * then OnDownloadResult once the stats manager answers. A second CheckArea before the first result
 * replaces the callback that result will invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapTiler;
using MapTiler.TileValidation;
using UnityEngine;
using Zenject;

/// <summary>
/// To use check if your surroundings are a good place to start a map
/// Checks the area around your tile for land sorounded by too much water
/// This is most often the case with islands or towns by bodies of water
/// </summary>
public class IslandAreaChecker
{
    private const float _waterPercentageTreshold = 0.9f;
    /// <summary>
    /// Grid radius in tiles from the last call; the grid array is rebuilt only when a different
    /// value arrives.
    /// </summary>
    private int _ttl;
    private FloodTile[,] _floodTilesGrid;
    private int _gridSize;
    private Stopwatch _stopwatch;

    private FloodTile _staringTile;
    /// <summary>
    /// First border cell the flood reached, or null when the flood stayed inside the grid's
    /// interior.
    /// </summary>
    private FloodTile _endingTile;
    private GoogleGeoTileCoordinate _selectedTileCords;
    private Action<bool> _resultCallback;

    [Inject] private TilesStatsManager _tilesStatsManager;
    public IReadOnlyDictionary<GoogleGeoTileCoordinate, bool> CheckedTilesData => _checkedTilesGrid;
    /// <summary>
    /// Maps coordinate to visited flag for the last completed check; it is cleared when each flood
    /// starts and refilled after the callback, so it is empty while the callback runs.
    /// </summary>
    private Dictionary<GoogleGeoTileCoordinate, bool> _checkedTilesGrid = new Dictionary<GoogleGeoTileCoordinate, bool>();

    private readonly string TileStatsWaterLandusageName = "water_geometry";
    private readonly string prefix = "[IslandAreaChecker] ";

    private IslandAreaChecker()
    {
        _stopwatch = new Stopwatch();
    }

    /// <summary>
    ///  Start a check for if we can start a map here
    /// </summary>
    /// <param name="startTileGeoCords">Coords of the tile we want to check around</param>
    /// <param name="validationCallback">pass the callback from usual TileValidator here</param>
    /// <param name="ttl">Size of the checking area</param>
    /// <param name="resultCallback">Returns true if we found small island</param>
    public void CheckArea(GoogleGeoTileCoordinate startTileGeoCords, TileValidator.ValidationCallback validationCallback, int ttl, Action<bool> resultCallback)
    {
        // Unplayable tiles report false without downloading anything, and the stopwatch is not
        // started.
        if (IsPlayable(validationCallback.type) == false)
        {
            resultCallback?.Invoke(false);
            return;
        }

        if (ttl != _ttl)
        {
            _ttl = ttl;
            // E.g. ttl 2 gives a 5x5 grid; a reused grid keeps its FloodTile objects, which
            // SetGridTile resets.
            _gridSize = (_ttl * 2) + 1;
            _floodTilesGrid = new FloodTile[_gridSize, _gridSize];
        }

        _selectedTileCords = startTileGeoCords;
        _resultCallback = resultCallback;
        _stopwatch.Start();
        DownloadTiles();
    }

    private bool IsPlayable(TileValidator.ValidationResultType type)
    {
        if (type == TileValidator.ValidationResultType.TileIsNotPlayable)
        {
            return false;
        }

        if (type == TileValidator.ValidationResultType.TileIsNotPlayableButCanBeOpenInMapEditor)
        {
            return false;
        }

        return true;
    }

    private bool StartFloodCheck(int ttl)
    {
        int half = (_gridSize / 2);
        // Center cell, e.g. 3/2 = 1 for a 3x3 grid; it is flooded even if marked as water. With
        // ttl 0 the 1x1 grid's center is also a border cell, so the result is false.
        _staringTile = _floodTilesGrid[half, half];
        _endingTile = null;
        _checkedTilesGrid.Clear();
        FloodCheck(_staringTile, null, _gridSize, _gridSize);
        bool result = _endingTile == null;
        return result;
    }

    /// <summary>
    /// Downloads tiles from grid around selected TileCoordinate
    /// </summary>
    private void DownloadTiles()
    {
        // Fills row by row: index runs y-major, so xIndex = index % gridSize and yIndex counts
        // rows; with ttl 1, index 4 is the selected tile itself at cell [1,1].
        GoogleTile[] tiles = new GoogleTile[_gridSize * _gridSize];
        int index = 0;
        int yIndex = 0;
        for (int y = -_ttl; y <= _ttl; y++)
        {
            for (int x = -_ttl; x <= _ttl; x++)
            {
                tiles[index] = new GoogleTile(_selectedTileCords.Tx + x, _selectedTileCords.Ty + y,
                    _selectedTileCords.Zoom);

                int xIndex = index % _gridSize;
                SetGridTile(xIndex, yIndex, tiles[index].GetGoogleCoordinate());
                index++;
            }

            yIndex++;
        }

        _tilesStatsManager.Download(tiles, OnDownloadResult);
    }

    /// <summary>
    /// Sets a tile as start or normal in the grid
    /// </summary>
    /// <param name="xIndex"></param>
    /// <param name="yIndex"></param>
    /// <param name="googleGeo"></param>
    private void SetGridTile(int xIndex, int yIndex, GoogleGeoTileCoordinate googleGeo)
    {
        if (_floodTilesGrid[xIndex, yIndex] == null)
        {
            // Grid position is fixed at construction, so a reused cell only needs its state
            // cleared and its geo coordinate replaced.
            _floodTilesGrid[xIndex, yIndex] = new FloodTile(googleGeo, null, xIndex, yIndex);
            return;
        }

        _floodTilesGrid[xIndex, yIndex].Clear();
        _floodTilesGrid[xIndex, yIndex].GoogleGeoTile = googleGeo;
    }

    private void OnDownloadResult(ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats> tiles)
    {
        for (int y = 0; y < _floodTilesGrid.GetLength(0); y++)
        {
            for (int x = 0; x < _floodTilesGrid.GetLength(1); x++)
            {
                // Tiles absent from the results stay non-water, so the flood can pass through
                // them.
                if(tiles.TryGetValue(_floodTilesGrid[x, y].GoogleGeoTile, out TileStats tileStats))
                {
                    FloodTile floodTile = _floodTilesGrid[x, y];
                    //IsWaterArea() checks if there is enough water hardcoded in the literal constant "_waterPercentageTreshold"
                    if (IsWaterArea(tileStats))
                    {
                        floodTile.IsWaterArea = true;
                    }
                }
            }
        }
        
        LogPrinter.PrintLogEditorOrDevBuild($"TileStats download time: {_stopwatch.Elapsed.TotalSeconds}", prefix);
        bool isSmallIsland = StartFloodCheck(_ttl);
        _resultCallback?.Invoke(isSmallIsland);
        _resultCallback = null;
        _stopwatch.Stop();
        LogPrinter.PrintLogEditorOrDevBuild(
            $"IsSmallIsland: {isSmallIsland}, time: {_stopwatch.Elapsed.TotalSeconds}", prefix);
        _stopwatch.Reset();
        
        for (int y = 0; y < _floodTilesGrid.GetLength(0); y++)
        {
            for (int x = 0; x < _floodTilesGrid.GetLength(1); x++)
            {
                var tile = _floodTilesGrid[x, y];
                // Add needs unique keys; each cell holds a distinct coordinate, and the dictionary
                // was cleared in StartFloodCheck.
                _checkedTilesGrid.Add(tile.GoogleGeoTile, tile.IsChecked);
            }
        }
    }

    private void FloodCheck(FloodTile tile, FloodTile parent, int sizeX, int sizeY)
    {
        tile.Parent = parent;
        tile.IsChecked = true;

        // The border test uses grid indices. Reaching it stops this branch, but sibling neighbours
        // already listed still recurse and may overwrite _endingTile; only null versus non-null
        // matters.
        if (tile.X == sizeX - 1 || tile.Y == sizeY - 1 || tile.X == 0 || tile.Y == 0)
        {
            //Reached the "border" of the grid, meaning there is land on the fringes of the grid meaning this is likely not a small island or hamlet
            _endingTile = tile;
            return;
        }

        List<FloodTile> list = GetNeighbours(tile, sizeX, sizeY);

        for (int i = 0; i < list.Count; i++)
        {
            FloodTile floodTile = list[i];
            // Visited and water tiles block the fill; recursion depth can grow to the number of
            // land cells in the grid.
            if (!floodTile.IsChecked && !floodTile.IsWaterArea)
            {
                FloodCheck(floodTile, tile, sizeX, sizeY);
            }
        }
    }

    private List<FloodTile> GetNeighbours(FloodTile floodTile, int sizeX, int sizeY)
    {
        List<FloodTile> list = new List<FloodTile>();

        for (int yIndex = -1; yIndex <= 1; yIndex++)
        {
            for (int xIndex = -1; xIndex <= 1; xIndex++)
            {
                int x = floodTile.X + xIndex;
                int y = floodTile.Y + yIndex;

                // Eight-way neighbourhood, so land touching only diagonally still connects; the
                // tile itself is returned too but is already checked.
                if (x < sizeX && y < sizeY && x >= 0 && y >= 0)
                {
                    FloodTile tile = _floodTilesGrid[floodTile.X + xIndex, floodTile.Y + yIndex];
                    // Only the parent is excluded here; the IsChecked test in FloodCheck skips
                    // every other visited tile.
                    if (floodTile.HasParent == false || floodTile.Parent.Equals(tile) == false)
                    {
                        list.Add(tile);
                    }
                }
            }
        }

        return list;
    }

    private bool IsWaterArea(TileStats tileStats)
    {
        TileLandusage waterLandusage =
            tileStats.landusages.Find(p => p.type == TileStatsWaterLandusageName);
        if (waterLandusage != null)
        {
            // Strictly greater, so an area of exactly 0.9 counts as land; tiles without a water
            // landusage are land too.
            if (waterLandusage.area > _waterPercentageTreshold)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    public class FloodTile
    {
        private readonly Vector2Int gridCords;
        public bool HasParent => Parent != null;

        public int X => gridCords.x;
        public int Y => gridCords.y;

        public GoogleGeoTileCoordinate GoogleGeoTile;
        public FloodTile Parent;
        public bool IsWaterArea;
        public bool IsChecked;

        public FloodTile(GoogleGeoTileCoordinate tile, FloodTile parent, int xCord, int yCord)
        {
            GoogleGeoTile = tile;
            Parent = parent;
            gridCords = new Vector2Int(xCord, yCord);
        }

        public void Clear()
        {
            Parent = null;
            IsChecked = false;
            IsWaterArea = false;
        }
    }
}
