/*
 * Checks the order in which TilesGraphicManager downloads queued tiles when only one download may
 * run at a time. A local server answers every path with the same bytes after a short delay. Eight
 * coordinates are queued, among them a repeated tile and one at zoom 9, outside the 10 to 14
 * range, and exactly five request paths are expected. The test reads MaxDownloadTiles, a static
 * value, and restores it afterwards.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector;
using MapOperator.Runtime.TileSelector.Grid;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TilesGraphicTests
    {
        private static readonly byte[] Png =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 0, 0, 0, 1, 0, 8, 6, 0, 0, 0
        };

        private class Controller : ITilesController
        {
            public int TileZoom { get; set; } = 14;

            /// <summary>
            /// The centre halves per zoom step: zoom 13 gives (4500, 2500), zoom 12 gives (2250,
            /// 1250), and zoom 10 gives 9000&gt;&gt;4 = 562 and 5000&gt;&gt;4 = 312.
            /// </summary>
            public Vector2Int GetCenterTileCoordinate(int zoom) => new Vector2Int(9000 >> (14 - zoom), 5000 >> (14 - zoom));
        }

        private class ShownTile : BasicTilerTile
        {
            public Texture2D Texture;

            public override void Load(Texture2D texture) => Texture = texture;
        }

        [Fact]
        public async Task TilesDownloadBaseZoomFirstThenNearestAtTheCurrentZoomThenTheDeepest()
        {
            using var server = new LocalServer(path =>
            {
                // The 20 ms wait keeps each answer in flight while the other coordinates are being
                // queued.
                System.Threading.Thread.Sleep(20);
                return (200, Png);
            });
            var config = ScriptableObject.CreateInstance<ServersConfig>();
            config.GenerateServers[0].Url = server.Url;
            // Grids are registered for every zoom from 10 to 14.
            var tiles = new TilesManager(10, 14);
            for (int zoom = 10; zoom <= 14; zoom++)
            {
                tiles.AddGrid(new TileGrid(256f, 256f, Vector2.zero, 0, 0, zoom), zoom);
            }
            var near = new GameObject("tile").AddComponent<ShownTile>();
            // This tile sits at (9001, 5000, 14) in the zoom-14 grid, so downloading that
            // coordinate must hand its texture to ShownTile.Load.
            near.Init(new Vector2(256f, 256f), Vector2.zero, new GoogleGeoTileCoordinate(9001, 5000, 14));
            tiles.GetTiles(14).AddTile(near);
            int previousMax = TilesGraphicManager.MaxDownloadTiles;
            // One slot forces the downloads to run one by one, which makes the request order
            // observable.
            TilesGraphicManager.MaxDownloadTiles = 1;
            try
            {
                var manager = new TilesGraphicManager(new RequestsDispatcher(config), null, new Controller(), tiles);
                int finished = 0;
                manager.OnFinishDownload += () => finished++;
                foreach (var (x, y, zoom) in new[] { (2250, 1250, 12), (9010, 5000, 14), (9001, 5000, 14), (4500, 2500, 13), (562, 312, 10), (9001, 5000, 14), (100, 100, 9), (2048, 0, 11) })
                {
                    manager.AddToQueue(new GoogleGeoTileCoordinate(x, y, zoom));
                }

                var clock = Stopwatch.StartNew();
                // This waits until five downloads have finished, or 10 seconds have passed.
                while (finished < 5 && clock.ElapsedMilliseconds < 10000)
                {
                    await Task.Delay(20);
                }

                // After the first queued tile come the base zoom 10 centre, the zoom-14 tile
                // nearer the centre at 9001 before 9010, and then zoom 13. The repeated 9001 tile
                // is requested once, and the zoom-9 and zoom-11 tiles do not appear.
                Assert.Equal(new[]
                {
                    "/tiles/default/12/2250/1250.png", "/tiles/default/10/562/312.png", "/tiles/default/14/9001/5000.png",
                    "/tiles/default/14/9010/5000.png", "/tiles/default/13/4500/2500.png"
                }, server.Requests);
                Assert.Equal(256, near.Texture.width);
            }
            finally
            {
                // MaxDownloadTiles is restored so that later tests see the earlier limit.
                TilesGraphicManager.MaxDownloadTiles = previousMax;
                Object.DestroyImmediate(near.gameObject);
                Object.DestroyImmediate(config);
            }
        }
    }
}
