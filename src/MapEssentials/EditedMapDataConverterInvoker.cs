using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Biomes;
using MapOperator.Runtime.Data.IslandMap;
using MapOperator.Runtime.Data.IslandMap.Tiles;
using MapOperator.Runtime.Generators.Maps;
using MapOperator.Runtime.Workers;
using MapOperator.Runtime.Renderers.ShapeRenderers;
using UnityEditor;
using UnityEngine;

namespace MapEssentials
{
    public class EditedMapDataConverterInvoker : MonoBehaviour
    {
    }
}
