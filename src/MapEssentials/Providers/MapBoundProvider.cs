/*
 * Computes the tile grid's world bound once and shrinks it to 95% of its size about the same
 * centre. For example, a 1000×800 bound becomes 950×760. GetBound returns that cached rect.
 */
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using Sirenix.Utilities;
using UnityEngine;

namespace MapEssentials.Providers
{
    public class MapBoundProvider : IMapBoundProvider
    {
        private readonly Rect _bound;

        public MapBoundProvider(TileGrid tileGrid, IPositionMapper mapper)
        {
            var bound = tileGrid.GetGridBound(mapper);
            var size = bound.size * 0.95f;
            _bound = bound.AlignCenterXY(size.x, size.y);
        }

        public Rect GetBound() => _bound;
    }
}
