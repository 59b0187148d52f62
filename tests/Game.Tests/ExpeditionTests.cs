/*
 * Tests the expedition layer's plain logic without a running scene: the horde-spawn config's table
 * lookups and random draws, the generic grid's mapping from world positions to cells, and how
 * moving the expedition map spreads one offset over several zoom layers. The config tests share
 * the HordeConfig builder, and each destroys the ScriptableObject it makes with DestroyImmediate.
 * The map test owns a GameObject that the finally block destroys even when an assertion fails. The
 * class is in the "Engine" xUnit collection, so it runs one at a time with the other classes in
 * that collection.
 */
using System.Collections.Generic;
using System.Linq;
using Expedition;
using Expedition.Pathfinding;
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ExpeditionTests
    {
        /// <summary>
        /// Two building-count ranges meet at 10, so the boundary shows which range owns the shared
        /// value: probability 0 in the lower range and 1 in the upper.
        /// </summary>
        private static ExpeditionConfig HordeConfig()
        {
            var config = ScriptableObject.CreateInstance<ExpeditionConfig>();
            config.probabilityToSpawnHordeInTile = new List<HordeInTileProbability>
            {
                new HordeInTileProbability { minBuildingsCount = 0, maxBuildingsCount = 10, probability = 0f },
                new HordeInTileProbability { minBuildingsCount = 10, maxBuildingsCount = 50, probability = 1f },
            };
            // The "never" type has zero weight, so it must never be drawn, and the other two split
            // the weight evenly.
            config.hordeTypeInTileProbabilities = new List<HordeTypeProbability>
            {
                new HordeTypeProbability { type = "never", probability = 0f },
                new HordeTypeProbability { type = "runner", probability = 0.5f },
                new HordeTypeProbability { type = "brute", probability = 0.5f },
            };
            config.minHordeMembersInTile = 2;
            config.maxHordeMembersInTile = 4;
            return config;
        }

        [Fact]
        public void HordesSpawnInTilesByBuildingCountRanges()
        {
            var config = HordeConfig();

            // 9 giving 0 and 10 giving 1 show that the first range's max is exclusive and the
            // second range's min is inclusive.
            Assert.Equal(0f, config.GetSpawnHordeProbability(9));
            Assert.Equal(1f, config.GetSpawnHordeProbability(10));
            Assert.Equal(1f, config.GetSpawnHordeProbability(-20));
            Assert.Equal(0f, config.GetSpawnHordeProbability(50));
            // With 5 buildings the probability is 0, so all 200 SpawnHorde draws must come back
            // false.
            Assert.DoesNotContain(true, Enumerable.Range(0, 200).Select(_ => config.SpawnHorde(5)));

            // In 300 draws it is very unlikely that any of 2, 3 and 4 is missed, so the sorted
            // distinct counts show that both the min and the max member count can be drawn.
            var counts = Enumerable.Range(0, 300).Select(_ => config.GetRandomHordeMembersCount()).Distinct().OrderBy(c => c);
            Assert.Equal(new[] { 2, 3, 4 }, counts);

            // The zero-weight type must not appear in 300 draws, and both half-weight types must.
            var types = Enumerable.Range(0, 300).Select(_ => config.GetRandomEnemy()).Distinct().OrderBy(t => t);
            Assert.Equal(new[] { "brute", "runner" }, types);
            Object.DestroyImmediate(config);
        }

        [Fact]
        public void TilesAboveTheHighestRangeTakeItsProbability()
        {
            var config = HordeConfig();

            // 80 is past every range's max and still expects probability 1.
            Assert.Equal(1f, config.GetSpawnHordeProbability(80));
            Object.DestroyImmediate(config);
        }

        [Fact]
        public void GridMapsWorldPositionsToCellsAndIgnoresOutsideOnes()
        {
            // This is a 3 by 2 grid of 10-unit cells with its origin at (100, 50), so it covers x
            // 100 to 130 and y 50 to 70. The factory fills each cell with its own "x,y" label, so
            // a lookup shows which cell a point falls in.
            var grid = new Grid<string>(3, 2, 10f, new Vector3(100f, 50f), (x, y) => x + "," + y);

            // (129.9, 69.9) is just inside the far corner: (129.9 - 100) / 10 floors to 2 and
            // (69.9 - 50) / 10 floors to 1.
            Assert.Equal("2,1", grid.GetGridObject(new Vector3(129.9f, 69.9f)));
            Assert.Equal(new Vector3(120f, 60f), grid.GetWorldPosition(2, 1));
            // 99.5 is left of the origin and 130 is exactly the right edge, so both give null,
            // which shows the far edge is exclusive.
            Assert.Null(grid.GetGridObject(new Vector3(99.5f, 55f)));
            Assert.Null(grid.GetGridObject(new Vector3(130f, 55f)));

            // (105, 65) falls in cell 0,1. (95, 65) is outside the grid, and the test expects that
            // set to be ignored.
            grid.SetGridObject(new Vector3(105f, 65f), "camp");
            grid.SetGridObject(new Vector3(95f, 65f), "lost");
            Assert.Equal("camp", grid.GetGridObject(0, 1));
            Assert.Null(grid.GetGridObject(-1, 1));
        }

        [Fact]
        public void ExpeditionMapIsPlacedOnEveryZoomLayerAtHalvingOffsets()
        {
            var host = new GameObject("expedition map");
            try
            {
                var layers = host.AddComponent<TileLayers>();
                layers.Init(14, 16);
                var tiles = new TilesManager(14, 16);
                for (int zoom = 14; zoom <= 16; zoom++)
                {
                    // Every zoom gets a grid of 256-unit tiles that starts at the same tile, (100,
                    // 200).
                    tiles.AddGrid(new TileGrid(256f, 256f, Vector2.zero, 100, 200, zoom), zoom);
                }
                var movement = new ExpeditionTilerMovement(layers, tiles);

                // Only the second position shows in the asserts, so SetPosition sets an absolute
                // offset; adding to the first would give (-412, 356).
                movement.SetPosition(new Vector2(100f, 100f));
                movement.SetPosition(new Vector2(-512f, 256f));

                // The offset halves with each zoom step down: zoom 16 takes (-512, 256), zoom 15
                // takes (-256, 128) and zoom 14 takes (-128, 64).
                Assert.Equal(new Vector2(-512f, 256f), tiles.GetMoveOffset(16));
                Assert.Equal(new Vector2(-128f, 64f), tiles.GetMoveOffset(14));
                Assert.Equal(new Vector2(-256f, 128f), layers.GetMoveLayer(15).anchoredPosition);
                // At zoom 16 the offset is two 256-unit tiles in -x and one in +y, which moves the
                // centre tile from (100, 200) to (102, 201).
                Assert.Equal(new Vector2Int(102, 201), tiles.GetTiles(16).GetCenterScreenTileCoordinate());
            }
            finally
            {
                Object.DestroyImmediate(host);
            }
        }
    }
}
