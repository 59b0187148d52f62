using MapOperator.Runtime.Generators.GraphicTiles;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// The terrain's ground images: the raster map tiles of the grid, as for flat ground tiles.
    /// </summary>
    public class TerrainTextureGenerator : GraphicTilesGenerator
    {
    }
}
