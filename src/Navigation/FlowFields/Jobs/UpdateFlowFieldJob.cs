/*
 * For each cell, picks the neighbour, among the eight stored at Directions 1 to 8, whose
 * integration value is lowest and strictly below the cell's own. It writes that neighbour's index
 * as a byte into FlowField, or 0 when no neighbour is lower.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Utilities.Grids;

namespace Navigation.FlowFields.Jobs
{
	[BurstCompile]
	public struct UpdateFlowFieldJob : IJobParallelFor
	{
		[ReadOnly] public NativeArray<int3> Directions;
		[ReadOnly] public NativeArray<ushort> IntegrationField;
		[WriteOnly] public NativeArray<byte> FlowField;
		
		private readonly int _gridWidth;
		private readonly int _cellSize;

		public UpdateFlowFieldJob(int gridWidth, int cellSize) : this()
		{
			_gridWidth = gridWidth;
			_cellSize = cellSize;
		}

		public void Execute(int i)
		{
			var cell = GridHelper.IndexToCell(i, _cellSize, _gridWidth);
			
			var bestDist = IntegrationField[i];
			var bestDirection = 0;
			
			for (var j = 1; j < 9; j++)
			{
				var direction = Directions[j];
				var neighborX = cell.X + direction.x;
				var neighborY = cell.Y + direction.z;

				if (GridHelper.IsOutOfBound(neighborX, neighborY, _gridWidth, _gridWidth))
				{
					continue;
				}

				var neighborIndex = GridHelper.CellToIndex(neighborX, neighborY, _gridWidth);
				// The strict comparison keeps the first of equal values. For example, with the
				// cell at 5, j 2 at 4 and j 5 at 3, the result is 5, and a later neighbour also at
				// 3 would not replace it.
				if (IntegrationField[neighborIndex] < bestDist)
				{
					bestDirection = j;
					bestDist = IntegrationField[neighborIndex];
				}
			}
			
			FlowField[i] = (byte)bestDirection;
		}
	}
}
