/*
 * Internal asynchronous download of a Texture2D that the given token can cancel.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace MapTiler
{
    internal interface ITilerGraphicDownloader
    {
        Task<Texture2D> DownloadTextureAsync(CancellationToken token);
    }
}
