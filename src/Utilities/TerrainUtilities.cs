using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Grids;
using Utilities.ValueTypes;

namespace Utilities
{
   public static class TerrainUtilities
   {
      public static void RemoveGrass(Vector3 center, Vector3 size, Quaternion rotation)
      {
         // Only cells inside this rectangle, built at 60% of size, are cleared. A 10x10 footprint
         // clears about 6x6, while the full size decides which terrains are touched.
         var targetRect = new Rectangle(center, size * 0.6f, rotation);
         var targetArea = new Bounds(center, size);
         

         foreach (Terrain terrain in Terrain.activeTerrains)
         {
            TerrainData data = terrain.terrainData;
            Bounds bounds = terrain.GetWorldBounds();

            if (targetArea.Intersects(bounds) == false)
               continue;

            float cell = GridHelper.CalculateCellSize(data.detailWidth, data.size.x);
            // Cell indices count from the terrain's min corner, projected to Y 0.
            Vector3 terrainStart = bounds.min.SetY(0);

            Cell startCell = GridHelper.WorldToCellPosition(targetRect.Min, cell, terrainStart);
            Cell endCell = GridHelper.WorldToCellPosition(targetRect.Max, cell, terrainStart);
            int startX = Mathf.Clamp(startCell.X, 0, data.detailWidth);
            int startY = Mathf.Clamp(startCell.Y, 0, data.detailHeight);
            int endX = Mathf.Clamp(endCell.X, 0, data.detailWidth);
            int endY = Mathf.Clamp(endCell.Y, 0, data.detailHeight);

            int width = endY - startY;
            int lenght = endX - startX;
            if (width <= 0 || lenght <= 0)
               continue;


            // The mask is [rows along Y, columns along X], matching the layout GetDetailLayer
            // returns. A 1 marks a cell to clear.
            var cleaningMask = new int[width, lenght];

            //check granted place
            for (int i = startX; i < endX; i++)
            {
               for (int j = startY; j < endY; j++)
               {
                  // we want to skip all spots outside this terrain 
                  if (GridHelper.IsOutOfBound(i, j, data.detailHeight, data.detailHeight))
                  {
                     continue;
                  }

                  if (targetRect.Contains(GridHelper.CellToWorldPosition(i, j, cell, terrainStart)))
                  {
                     // Only cells whose world position falls inside the rotated rectangle are
                     // zeroed. All others keep their density.
                     cleaningMask[j - startY, i - startX] = 1;
                  }
               }
            }


            for (int i = 0; i < data.detailPrototypes.Length; i++)
            {
               // Each layer keeps its own density, and only cells marked in the mask are zeroed.
               int[,] layer = terrain.terrainData.GetDetailLayer(startX, startY, lenght, width, i);
               for (int x = 0; x < width; x++)
               {
                  for (int y = 0; y < lenght; y++)
                  {
                     if (cleaningMask[x, y] == 1)
                        layer[x, y] = 0;
                  }
               }
               terrain.terrainData.SetDetailLayer(startX, startY, i, layer);
            }
         }
      }

      public static Bounds GetWorldBounds(this Terrain terrain)
      {
         Bounds bounds = terrain.terrainData.bounds;
         // terrainData.bounds is local, and only the terrain's position is added, not its rotation
         // or scale.
         bounds.center += terrain.transform.position;
         return bounds;
      }
   }
}
