/*
 * Builds one grid mesh over the tile grid's bound, with border included. The bound is split into
 * whole numbers of columns and rows of about CellSize. Each vertex is raised to the merged
 * elevation at its point. The object, with mesh filter and renderer, is placed under the holder's
 * Terrain parent and given an engine Terrain component sized to the same bound. It runs on the
 * main thread because it creates game objects and meshes.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Elevation;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Terrains
{
    /// <summary>
    /// The ground under the whole map (with its border) as one grid mesh of CellSize cells,
    /// raised to the elevation of each vertex, with the engine's terrain over it.
    /// </summary>
    public class TerrainGenerator : Generator
    {
        /// <summary>
        /// This is a target size. The count is rounded up, so real cells are this size or a little
        /// smaller.
        /// </summary>
        public const float CellSize = 25f;

        [GeneratorInject(false)] private MapObjectsHolder _holder;
        [GeneratorInject(false)] private TileGrid _tileGrid;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject] private MergedElevationGenerator _elevation;

        public GameObject Terrain { get; private set; }

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var bound = _tileGrid.GetGridBound(_positionMapper, true);
            // Example: a width of 110 gives ceil(4.4) = 5 columns of 22 units each. Max(1, …)
            // keeps one cell when the bound has no width.
            int columns = Mathf.Max(1, Mathf.CeilToInt(bound.width / CellSize));
            int rows = Mathf.Max(1, Mathf.CeilToInt(bound.height / CellSize));
            var draft = new MeshDraft { name = "Terrain" };
            // The vertices form (rows + 1) × (columns + 1) points stored row by row with x varying
            // fastest; the triangle indices below depend on that layout. UVs run from 0 to 1
            // across the whole grid.
            for (int z = 0; z <= rows; z++)
            {
                for (int x = 0; x <= columns; x++)
                {
                    var point = new Vector2(bound.xMin + bound.width * x / columns, bound.yMin + bound.height * z / rows);
                    draft.vertices.Add(new Vector3(point.x, _elevation.GetHeight(point), point.y));
                    draft.uv.Add(new Vector2((float)x / columns, (float)z / rows));
                }
            }

            for (int z = 0; z < rows; z++)
            {
                for (int x = 0; x < columns; x++)
                {
                    // a is the cell's corner in the current row and b the same corner one row up.
                    // Example with 2 columns: cell (0,0) gives a = 0 and b = 3, and the triangles
                    // are (0,3,1) and (1,3,4).
                    int a = z * (columns + 1) + x;
                    int b = a + columns + 1;
                    draft.triangles.AddRange(new[] { a, b, a + 1, a + 1, b, b + 1 });
                }
            }

            Terrain = new GameObject("Terrain");
            Terrain.transform.SetParent(_holder.GetParent("Terrain"), false);
            Terrain.AddComponent<MeshFilter>().mesh = draft.ToMesh(true, true);
            Terrain.AddComponent<MeshRenderer>();
            // The engine's terrain over the same ground, which the game samples for heights and grass.
            var terrainData = new TerrainData();
            // The horizontal size follows the mesh bound, while the vertical size keeps the new
            // TerrainData's default.
            terrainData.size = new Vector3(bound.width, terrainData.size.y, bound.height);
            Terrain.AddComponent<UnityEngine.Terrain>().terrainData = terrainData;
            return Task.CompletedTask;
        }
    }
}
