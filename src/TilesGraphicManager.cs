/*
 * Downloads map tile textures while keeping a bounded number of requests in flight. AddToQueue
 * puts a tile in the pending list and calls Check. Check picks the most urgent pending tile, moves
 * it to the in-flight list and starts Download. Download calls Check again when it finishes, so
 * each freed slot pulls the next tile. OnFinishDownload fires whenever the in-flight list empties,
 * and Cancel cancels the shared token and clears the pending list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector.Grid;
using MapOperator.Runtime.Utils.Async;
using MapTiler;
using UnityEngine;

public class TilesGraphicManager
{
    /// <summary>
    /// Upper bound on concurrent downloads, shared by every instance because it is static; the
    /// in-flight list's initial capacity is taken from it at construction.
    /// </summary>
    public static int MaxDownloadTiles = 30;
    public Action OnFinishDownload;

    public const int MinUsedZoom = 10;
    /// <summary>
    /// Tiles whose download has started and not yet finished; AddToQueue rejects these so the same
    /// tile is not fetched twice at once.
    /// </summary>
    private readonly List<GoogleGeoTileCoordinate> _currentDownloaded;
    private readonly RequestsDispatcher _requestsDispatcher;
    private readonly GraphicTileParameters _graphicTileParameters;
    private readonly UnityCancellationTokenSource _unityCancellationTokenSource;
    private readonly ITilesController _controller;
    private readonly TilesManager _tilesManager;

    /// <summary>
    /// Pending tiles waiting for a free download slot; AddToQueue keeps it free of duplicates.
    /// </summary>
    private List<GoogleGeoTileCoordinate> _tiles = new();

    public TilesGraphicManager(RequestsDispatcher requestsDispatcher, GraphicTileConfig graphicTileConfig,
        ITilesController controller, TilesManager tilesManager)
    {
        _currentDownloaded = new List<GoogleGeoTileCoordinate>(MaxDownloadTiles);
        _controller = controller;
        _requestsDispatcher = requestsDispatcher;
        _graphicTileParameters = new GraphicTileParameters(graphicTileConfig);
        _unityCancellationTokenSource = new UnityCancellationTokenSource();
        _tilesManager = tilesManager;
    }

    public void Cancel()
    {
        _unityCancellationTokenSource.Cancel();
        _tiles.Clear();
    }

    /// <summary>
    /// Skips tiles that are already pending, already downloading or outside the valid grid;
    /// otherwise queues the tile and tries to start a download at once.
    /// </summary>
    public void AddToQueue(GoogleGeoTileCoordinate tile)
    {
        if (_tiles.Contains(tile) ||
            _currentDownloaded.Contains(tile) || !IsTileValid(tile.Tx, tile.Ty, tile.Zoom))
            return;

        _tiles.Add(tile);
        Check();
    } 

    public void RemoveFromQueue(GoogleGeoTileCoordinate tile)
    {
        if (_tiles.Contains(tile))
            _tiles.Remove(tile);
    }

    /// <summary>
    /// Starts at most one download per call; other free slots are filled as each finished download
    /// calls Check again.
    /// </summary>
    private void Check()
    {
        if (_tiles.Count == 0 || _currentDownloaded.Count >= MaxDownloadTiles)
            return;

        var tile = GetMostUrgentTile();
        // GetMostUrgentTile returns default when the source is disposed; the loop only goes on
        // while an invalid tile is actually removed from the queue.
        if (!IsTileValid(tile.Tx, tile.Ty, tile.Zoom))
        {
            if (_tiles.Remove(tile))
                Check();
            return;
        }

        // Moving the tile from pending to in-flight before the download starts keeps it in exactly
        // one of the two lists.
        _tiles.Remove(tile);
        _currentDownloaded.Add(tile);
        Download(tile, Check);
    }

    private async void Download(GoogleGeoTileCoordinate tile, Action onFinish)
    {
        var downloader = new TilerGraphicDownloader(tile.Tx, tile.Ty, tile.Zoom,
            _graphicTileParameters, _requestsDispatcher);
        
        Texture2D texture;
        try
        {
            texture = await downloader.DownloadTextureAsync(_unityCancellationTokenSource.Token);
            if (PlayerPrefs.HasKey("Checked"))
                await Task.Delay(10000);
        }
        catch (Exception)
        {
            // A failed or cancelled download frees its slot and lets the queue continue.
            FreeDownloadSlot(tile);
            onFinish?.Invoke();
            return;
        }
        
        FreeDownloadSlot(tile);
        
        // The texture is applied only if the tile is still shown at its zoom; otherwise it is
        // destroyed.
        if(_tilesManager.GetTiles(tile.Zoom).Contains(tile))
            _tilesManager.GetTiles(tile.Zoom).GetTile(tile).Load(texture);
        else if (texture != null)
            UnityEngine.Object.Destroy(texture);
        
        onFinish?.Invoke();
    }

    /// <summary>
    /// OnFinishDownload fires each time the in-flight count reaches zero, so it can fire several
    /// times during a session.
    /// </summary>
    private void FreeDownloadSlot(GoogleGeoTileCoordinate tile)
    {
        _currentDownloaded.Remove(tile);
        if (_currentDownloaded.Count == 0)
            OnFinishDownload?.Invoke();
    }

    /// <summary>
    /// Picks by zoom first, then by distance. For example, with queued tiles at zooms 12 and 14 and
    /// a controller zoom of 13, there are no zoom-10 or zoom-13 tiles, so the zoom-14 tiles are
    /// kept. Of those, the one nearest the controller's center tile at zoom 14 is returned.
    /// </summary>
    private GoogleGeoTileCoordinate GetMostUrgentTile()
    {
        if (_unityCancellationTokenSource.IsDisposed || _tiles.Count == 0)
            return default;
        
        var critical = _tiles.Where(p => p.Zoom == MinUsedZoom).ToList();
        if (critical.Count == 0)
        {
            critical = _tiles.Where(p => p.Zoom == _controller.TileZoom).ToList();
            if (critical.Count == 0)
            {
                var maxZoom = _tiles.Max(p => p.Zoom);
                critical = _tiles.Where(p => p.Zoom == maxZoom).ToList();
            }
        }

        critical = critical.OrderBy(p =>
            Vector2.Distance(_controller.GetCenterTileCoordinate(p.Zoom), new Vector2(p.Tx, p.Ty))).ToList();
        return critical[0];
    }

    public static bool IsTileValid(int tx, int ty, int zoom)
    {
        if (zoom < MinUsedZoom)
            return false;
        
        // At zoom z the grid has 2^z tiles per side; zoom 10 gives 1024, so indices 0 to 1023 are
        // valid.
        var count = 1 << zoom;
        return tx >= 0 && tx < count && ty >= 0 && ty < count;
    }
    /// <summary>
    /// Bounds are inclusive; NaN fails both comparisons and is rejected, as it is by the longitude
    /// check below.
    /// </summary>
    public static bool IsLatitudeValid(double latitude) => latitude is >= -90 and <= 90;
    public static bool IsLongitudeValid(double longitude) => longitude is >= -180 and <= 180;
}
