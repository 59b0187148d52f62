/*
 * Engine tests of map geometry for a 3×3 grid of zoom-15 tiles with a one-tile border, aligned
 * bottom-left at tile 18000,10700. One checks the playable bound from MapBoundProvider and which
 * tiles count as border or fall outside the grid; the other runs SubgradeGenerator with two layers
 * and checks where the rock layer is placed and how it is scaled. Sizes are compared as multiples
 * of one tile's Unity size from the WebMercatorMapper.
 */
using System.Threading;
using System.Threading.Tasks;
using MapEssentials.Generators;
using MapEssentials.Generators.Configs;
using MapEssentials.Providers;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MapTests
    {
        [Fact]
        public void PlayableBoundIsTheInnerGridShrunkAroundItsCentre()
        {
            var grid = new TileGrid(new GoogleTile(18000, 10700, 15), new Vector2Int(3, 3), Vector2Int.one, TileGridAlignment.BottomLeft);
            var mapper = WebMercatorMapper.Create(grid.StartingTile, 1f);
            float tile = mapper.GetUnityTileSize(grid.StartingTile.GetTsmCoordinate());

            Rect bound = new MapBoundProvider(grid, mapper).GetBound();

            Assert.Equal(new GoogleTile(18000, 10700, 15).Coords, grid.StartingTile.Coords);
            // Only a range is fixed for the tile's Unity size, so the asserts below state lengths
            // as multiples of it.
            Assert.InRange(tile, 700f, 1250f);
            // The inner grid is 3 tiles wide, so its centre lies at 1.5 tiles; the bound is 2.85
            // tiles wide, which is 0.95 of 3, or 0.15 tile less around that centre.
            Assert.Equal(1.5f * tile, bound.center.x, 1);
            Assert.Equal(1.5f * tile, bound.center.y, 1);
            Assert.Equal(2.85f * tile, bound.width, 1);
            Assert.Equal(2.85f * tile, bound.height, 1);
            Assert.True(grid.IsBorder(grid.GetTile(new GoogleTile(18002, 10701, 15))));
            Assert.False(grid.IsBorder(grid.GetTile(new GoogleTile(18002, 10698, 15))));
            Assert.Null(grid.GetTile(new GoogleTile(18005, 10700, 15)));
        }

        [Fact]
        public async Task SubgradesLieUnderTheWholeBorderedGrid()
        {
            var grid = new TileGrid(new GoogleTile(18000, 10700, 15), new Vector2Int(3, 3), Vector2Int.one, TileGridAlignment.BottomLeft);
            var mapper = WebMercatorMapper.Create(grid.StartingTile, 1f);
            float tile = mapper.GetUnityTileSize(grid.StartingTile.GetTsmCoordinate());
            var config = ScriptableObject.CreateInstance<SubgradeGeneratorConfig>();
            config.SubGrades = new[]
            {
                new SubgradeGeneratorConfig.SubGrade { Name = "soil", VerticalPosition = -1f },
                new SubgradeGeneratorConfig.SubGrade { Name = "rock", VerticalPosition = -5f },
            };
            var generator = new SubgradeGenerator(config, grid, mapper);

            await generator.RunAsync(CancellationToken.None);

            Renderer[] grades = generator.GetResult();
            Transform rock = grades[1].transform;
            Assert.Equal("rock", rock.name);
            Assert.Equal(1.5f * tile, rock.position.x, 1);
            Assert.Equal(-5f, rock.position.y);
            Assert.Equal(0.5f * tile, rock.localScale.z, 1);
            Assert.True(generator.IsDone);
            // The generated renderers share one parent, which is destroyed together with the
            // config so that nothing is left behind in the scene.
            Object.DestroyImmediate(rock.parent.gameObject);
            Object.DestroyImmediate(config);
        }
    }
}
