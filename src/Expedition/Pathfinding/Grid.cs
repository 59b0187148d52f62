/*
 * Generic fixed-size 2D grid, filled once by one factory call per cell, with bounds-checked access
 * by index or by world position.
 */
using System;
using UnityEngine;

namespace Expedition.Pathfinding
{
public class Grid<TGridObject>
{
    private int width;
    private int height;
    private float cellSize;
    private Vector3 originPosition;
    private TGridObject[,] gridArray;

    /// <summary>
    /// For each x, every y is filled before moving on to the next x.
    /// </summary>
    public Grid(int width, int height, float cellSize, Vector3 originPosition,Func<int,int,TGridObject> createGridObject) {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.originPosition = originPosition;
        gridArray = new TGridObject[width, height];
        
        for (var x = 0; x < gridArray.GetLength(0); x++) {
            for (var y = 0; y < gridArray.GetLength(1); y++) {
                gridArray[x, y] = createGridObject(x,y);
            }
        }
    }

    public int GetWidth() {
        return width;
    }

    public int GetHeight() {
        return height;
    }

    public float GetCellSize() {
        return cellSize;
    }

    public Vector3 GetWorldPosition(int x, int y) {
        // Uses the world X and Y axes, not Z, so a cell's corner is (x·cellSize, y·cellSize, 0)
        // plus the origin.
        return new Vector3(x, y) * cellSize + originPosition;
    }

    public void GetXY(Vector3 worldPosition, out int x, out int y) {
        // Floors the result, so with cellSize 2 an x of 3.9 is column 1 and −0.1 is column −1,
        // which the accessors then treat as outside the grid.
        x = Mathf.FloorToInt((worldPosition - originPosition).x / cellSize);
        y = Mathf.FloorToInt((worldPosition - originPosition).y / cellSize);
    }

    public void SetGridObject(int x, int y, TGridObject value) {
        if (x >= 0 && y >= 0 && x < width && y < height) {
            gridArray[x, y] = value;
        }
    }

    public void SetGridObject(Vector3 worldPosition, TGridObject value) {
        GetXY(worldPosition, out int x, out int y);
        SetGridObject(x, y, value);
    }

    public TGridObject GetGridObject(int x, int y) {
        // Out-of-range indices give default, which is null for the path-node type, instead of
        // throwing; SetGridObject ignores them the same way.
        if (x >= 0 && y >= 0 && x < width && y < height) {
            return gridArray[x, y];
        }

        return default(TGridObject);
    }

    public TGridObject GetGridObject(Vector3 worldPosition) {
        GetXY(worldPosition, out int x, out int y);
        return GetGridObject(x, y);
    }
}
}
