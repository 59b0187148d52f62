namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// The tile zoom matching the current view, and its limits.
    /// </summary>
    public interface ITileZoomProvider
    {
        int GetHighestTileZoom();
        int GetLowestTileZoom();
        int GetTileZoom();
    }
}
