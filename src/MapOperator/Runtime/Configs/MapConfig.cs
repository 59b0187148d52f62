using UnityEngine;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// Scale and mode of the generated map: real meters per world unit, and whether generators
    /// add new objects to the map data (generation) or rebuild saved ones.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Tile", fileName = "TileConfig")]
    public class MapConfig : GeneratorConfig
    {
        public float MeterPerUnit = 1f;
        public bool GenerationMode = true;
    }
}
