using Gameplay.Buildings;
using MapOperator.Runtime.Data.IslandMap;
using MapOperator.Runtime.Data.IslandMap.Tiles;
using MapOperator.Runtime.Generators.Models;
using MapOperator.Runtime.Renderers.IslandMapRenderers.Processors;
using MapOperator.Runtime.Renderers.IslandMapRenderers.Processors.ProcessorData.ProcessorOfType;
using MapOperator.Runtime.Renderers.IslandMapRenderers.Renderers;
using UnityEngine;
using MapOperator.Runtime.Data.IslandMap.Tiles.StructureTiles;
using MapOperator.Runtime.Exceptions;
using MapOperator.Runtime.Generators.Maps;
using MapOperator.Runtime.Data.Biomes.MaterialOverriders;
using Controllers.Weather;
using MapOperator.Runtime.Renderers.Decorators;
using MapOperator.Runtime.Renderers.Decorators.Grasses;

namespace MapEssentials
{
    public class EditedMapDataConverter
    {
    }
}
