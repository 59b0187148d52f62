namespace MapOperator.Runtime.Geography.Tiles
{
    /// <summary>
    /// Where the given tile of a TileGrid sits: BottomLeft and ForwardReverse grow east and north
    /// (decreasing Ty), TopLeft grows east and south.
    /// </summary>
    public enum TileGridAlignment
    {
        BottomLeft,
        TopLeft,
        ForwardReverse
    }
}
