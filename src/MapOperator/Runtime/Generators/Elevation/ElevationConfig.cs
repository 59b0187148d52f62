/*
 * Config asset holding a flat-terrain switch, on by default, and a base ground height.
 */
using MapOperator.Runtime.Configs;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Elevation
{
    [CreateAssetMenu(menuName = "Configs/Map/Elevation", fileName = "ElevationConfig")]
    public class ElevationConfig : GeneratorConfig
    {
        public bool FlatTerrain = true;
        public float BaseHeight;
    }
}
