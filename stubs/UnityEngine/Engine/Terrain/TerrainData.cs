// Stand-in for Unity's TerrainData: the terrain's size and its grass detail layers, kept as density grids.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        private readonly Dictionary<int, int[,]> _layers = new Dictionary<int, int[,]>();

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public Bounds bounds => new Bounds(size * 0.5f, size);
        /// <summary>
        /// detailWidth and detailHeight are fixed at 1024 in this stub, while in Unity both follow
        /// the detail resolution set with SetDetailResolution.
        /// </summary>
        public int detailWidth => 1024;
        public int detailHeight => 1024;
        public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];

        /// <summary>Densities as [y, x]; cells outside the terrain read as 0.</summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] result = new int[height, width];
            int[,] data = Layer(layer);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (Inside(xBase + x, yBase + y))
                    {
                        result[y, x] = data[yBase + y, xBase + x];
                    }
                }
            }

            return result;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            int[,] data = Layer(layer);
            for (int y = 0; y < details.GetLength(0); y++)
            {
                for (int x = 0; x < details.GetLength(1); x++)
                {
                    if (Inside(xBase + x, yBase + y))
                    {
                        data[yBase + y, xBase + x] = details[y, x];
                    }
                }
            }
        }

        private bool Inside(int x, int y) => x >= 0 && y >= 0 && x < detailWidth && y < detailHeight;

        private int[,] Layer(int layer)
        {
            if (!_layers.TryGetValue(layer, out int[,] data))
            {
                data = new int[detailHeight, detailWidth];
                _layers[layer] = data;
            }

            return data;
        }
    }
}
