/*
 * Builds a collision grid covering the tile grid and its border ring, then marks the ground box of
 * every generated building as blocked in it. The tile grid, position mapper and buildings
 * generator arrive through injected fields, so the buildings must exist before this runs. The
 * result is exposed as CollisionGrid.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Collision;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// The collision grid of the whole map (with its border), with every building box blocked.
    /// </summary>
    public class WorldObjects : Generator
    {
        public const float CellSize = 1f;

        [GeneratorInject(false)] private TileGrid _tileGrid;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        public CollisionGrid CollisionGrid { get; private set; }

        public override bool BeforeNavigation => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            // A new grid is made on each run, so blocks from an earlier run are dropped. Passing
            // true makes the bound include the border tiles.
            CollisionGrid = new CollisionGrid(_tileGrid.GetGridBound(_positionMapper, true), CellSize);
            var buildings = _buildingsGenerator.Buildings;
            for (int i = 0; i < buildings.Count; i++)
            {
                var box = buildings[i].AABB;
                // AABB is a ground-plane Rect, so half its size gives the extents: a 10 by 6 box
                // blocks 5 units each way in x and 3 in z from its centre.
                CollisionGrid.Block(box.center, box.size * 0.5f, 0f);
                // Progress is set before the current building counts, so it runs from 0 to
                // (n-1)/n. With no buildings the loop is skipped.
                Progress = (float)i / buildings.Count;
            }

            return Task.CompletedTask;
        }
    }
}
