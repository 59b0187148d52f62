/*
 * Downloads the texture for one map tile. The constructor builds a TileTextureProvider once for
 * the given tile coordinates and zoom. DownloadTextureAsync awaits that provider with the caller's
 * cancellation token and returns only the Data of its result.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;

namespace MapTiler
{
    internal class TilerGraphicDownloader : ITilerGraphicDownloader
    {
        private readonly TileTextureProvider _tileTextureProvider;

        public TilerGraphicDownloader(int tx, int ty, int tileZoom, GraphicTileParameters graphicTileParameters, RequestsDispatcher requestsDispatcher)
        {
            var builder = new TileTextureProvider.Builder(graphicTileParameters, requestsDispatcher);
            _tileTextureProvider = builder.Build(new GoogleTile(tx, ty, tileZoom));
        }

        public async Task<Texture2D> DownloadTextureAsync(CancellationToken token)
        {
            var result = await _tileTextureProvider.GetResultAsync(token);
            return result.Data;
        }
    }
}
