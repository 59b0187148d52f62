/*
 * Downloads a raster texture for every grid tile, with all requests running at once, and stores
 * the ones that arrive in Textures. It then builds a flat ground quad for every tile under the
 * "GroundTiles" parent. Download progress fills 0 to 0.9, and RunAsync sets 1 when the method
 * returns. A quad is built for every tile, even one whose image failed, and this method assigns no
 * texture or material to it.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.GraphicTiles
{
    /// <summary>
    /// Downloads the raster map image of every tile of the grid and lays a ground quad under
    /// each tile, named after it, under "MapObjects/GroundTiles". Tiles whose image cannot be
    /// loaded keep no texture.
    /// </summary>
    public class GraphicTilesGenerator : Generator
    {
        [GeneratorInject(false)] private MapObjectsHolder _holder;
        [GeneratorInject(false)] private TileGrid _tileGrid;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private RequestsDispatcher _requestsDispatcher;
        [GeneratorInject(false)] private GraphicTileConfig _config;

        private readonly ConcurrentDictionary<UnityTile, Texture2D> _textures = new ConcurrentDictionary<UnityTile, Texture2D>();

        public ConcurrentDictionary<UnityTile, Texture2D> Textures => _textures;

        /// <summary>
        /// Runs on the main thread because it creates GameObjects and meshes.
        /// </summary>
        protected override bool RunOnMainThread => true;

        protected override async Task GenerateAsync(CancellationToken token)
        {
            var builder = new TileTextureProvider.Builder(new GraphicTileParameters(_config), _requestsDispatcher);
            var tiles = _tileGrid.ToList();
            int done = 0;
            await Task.WhenAll(tiles.Select(async tile =>
            {
                var result = await builder.Build(tile.GoogleTile).GetResultAsync(token);
                if (result.Data != null)
                {
                    _textures[tile] = result.Data;
                }

                // The 0.9 factor leaves room for the quad-building phase; 6 of 12 downloads gives
                // 0.45.
                Progress = 0.9f * Interlocked.Increment(ref done) / tiles.Count;
            }));

            // One tile size is taken from the starting tile and used for every tile.
            float size = _positionMapper.GetUnityTileSize(_tileGrid.StartingTile.GetTsmCoordinate());
            var parent = _holder.GetParent("GroundTiles");
            foreach (var tile in tiles)
            {
                // Tiles are placed by grid index: Tx 2 with size 100 puts the corner at x 200.
                var corner = new Vector3(tile.Tx * size, 0f, tile.Ty * size);
                var quad = MeshDraft.Quad(corner, corner + new Vector3(0f, 0f, size), corner + new Vector3(size, 0f, size), corner + new Vector3(size, 0f, 0f));
                var gameObject = new GameObject($"GroundTile_{tile.GoogleTile}");
                gameObject.transform.SetParent(parent, false);
                gameObject.AddComponent<MeshFilter>().mesh = quad.ToMesh();
                gameObject.AddComponent<MeshRenderer>();
            }
        }
    }
}
