using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Utilities.Extensions
{
    /// <summary>
    /// Extension on <see cref="Bounds"/>
    /// </summary>
    public static class BoundExtensions
    {
        /// <summary>
        /// Yields the eight corners of an axis-aligned box: min, max, then the six mixed
        /// combinations.
        /// </summary>
        public static IEnumerable<Vector3> Corners(this Bounds bounds)
        {
            Vector3 boundPoint1 = bounds.min;
            Vector3 boundPoint2 = bounds.max;

            yield return boundPoint1;
            yield return boundPoint2;
            yield return new Vector3(boundPoint1.x, boundPoint1.y, boundPoint2.z);
            yield return new Vector3(boundPoint1.x, boundPoint2.y, boundPoint1.z);
            yield return new Vector3(boundPoint2.x, boundPoint1.y, boundPoint1.z);
            yield return new Vector3(boundPoint1.x, boundPoint2.y, boundPoint2.z);
            yield return new Vector3(boundPoint2.x, boundPoint1.y, boundPoint2.z);
            yield return new Vector3(boundPoint2.x, boundPoint2.y, boundPoint1.z);
        }

        /// <summary>
        /// Clears the buffer first so callers can reuse one list without allocating.
        /// </summary>
        public static void Corners(this Bounds bounds, List<Vector3> buffer)
        {
            buffer.Clear();
            foreach (var corner in bounds.Corners()) buffer.Add(corner);
        }
    }

    /// <summary>
    /// Extension class on <see cref="Canvas"/>
    /// </summary>
    public static class CanvasExtension
    {
        private const int MaxSortingValue = 32767;

        /// <summary>
        /// Sorts the provided Canvas to be on top of other Canvases
        /// </summary>
        /// <param name="canvas">The canvas that should be on top of all other canvases</param>
        public static void SortOnTop(this Canvas canvas)
        {
            Canvas highestCanvas = GetHighestCanvas();

            // Only raises the canvas if it is not already strictly above the highest; the highest
            // canvas itself is left as is.
            if (canvas.sortingOrder <= highestCanvas.sortingOrder && highestCanvas != canvas)
            {
                // Sorting order is capped at 32767, so at the cap canvases may tie instead of
                // ordering strictly.
                if (highestCanvas.sortingOrder < MaxSortingValue)
                {
                    canvas.sortingOrder = highestCanvas.sortingOrder + 1;
                }
                else
                {
                    canvas.sortingOrder = MaxSortingValue;
                }
            }
        }

        /// <summary>
        /// Gets Highest Sorted Canvas in the current Scene
        /// </summary>
        /// <returns>A Canvas that is currently on top of others</returns>
        public static Canvas GetHighestCanvas()
        {
            Canvas[] allOpenCanvases = Object.FindObjectsOfType<Canvas>();
            // Throws if the scene has no Canvas; on ties the first found wins.
            Canvas highestCanvas = allOpenCanvases[0];

            for (int i = 1; i < allOpenCanvases.Length; i++)
            {
                if (allOpenCanvases[i].sortingOrder > highestCanvas.sortingOrder)
                {
                    highestCanvas = allOpenCanvases[i];
                }
            }

            return highestCanvas;
        }

        /// <summary>
        /// Basically a lerping function, instead we are interpolating the alpha canvas (DIM/UNDIM)
        /// </summary>
        /// <param name="canvasGroup">Canvas group that is getting interpolated</param>
        /// <param name="alphaTarget">the alpha value that you want to reach</param>
        /// <param name="lerpDuration">Over what period the lerping should be done</param>
        /// <returns>Coroutine to access the state from the outside scope</returns>
        public static IEnumerator LerpAlpha(this CanvasGroup canvasGroup, float alphaTarget, float lerpDuration)
        {
            var timeElapsed = 0f;
            while (timeElapsed < lerpDuration)
            {
                // Lerps from the current alpha, not the start value, so the fade eases out rather
                // than being linear. The final assignment guarantees the target is reached, and a
                // zero or negative duration sets it at once.
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, alphaTarget, timeElapsed / lerpDuration);
                timeElapsed += Time.deltaTime;
                yield return null;
            }
            
            canvasGroup.alpha = alphaTarget;
        }
    }

    public static class DirectoryExtensions
    {
        public static void CreateIfNotExists(this string path)
        {
            // CreateDirectory also makes any missing parent folders.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
    }
}
