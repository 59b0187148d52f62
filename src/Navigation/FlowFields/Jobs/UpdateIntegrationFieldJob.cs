/*
 * Fills IntegrationFields with the summed cost of reaching each cell from the target, moving
 * through the four orthogonal neighbours in FIFO queue order. Values start at ushort.MaxValue and
 * the target gets 0. A cell is queued again whenever a cheaper value reaches it, so cells left at
 * MaxValue are either unreachable or have cost 255.
 */
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Utilities.Grids;

namespace Navigation.FlowFields.Jobs
{
	[BurstCompile]
	public struct UpdateIntegrationFieldJob : IJob
	{
		[Flags]
		private enum Direction
		{
			N = 0b_00,
			S = 0b_01,
			E = 0b_10,
			W = 0b_11,
		}
		
		[ReadOnly] public NativeArray<byte> CostsFields;
		public NativeArray<ushort> IntegrationFields;
		public NativeQueue<int> OpenList;
		/// <summary>
		/// Holds the indices currently waiting in OpenList, so a cell is never queued twice at
		/// once.
		/// </summary>
		public NativeList<int> ProceededIndexes;
		public int TargetX;
		public int TargetY;
		public int Width;

		public void Execute()
		{
			ushort targetIndex = (ushort) GridHelper.CellToIndex(TargetX, TargetY, Width);
			ResetIntegrationFields();
			SetValueAt(targetIndex, 0);
			AddToOpenList(targetIndex);

			while (OpenList.Count > 0)
			{
				var currentIndex = OpenList.Dequeue();
				ProceededIndexes.RemoveAt(ProceededIndexes.IndexOf(currentIndex));
				var x = currentIndex % Width;
				// Decodes the index with Width cells per row; for example, Width 10 and index 23
				// give x 3 and y 2.
				var y = (currentIndex - x) / Width;
				for (var direction = 0; direction < 4; direction++)
				{
					var neighbourIndex = GetNeighbourIndex(x, y, (Direction) direction);

					if (neighbourIndex == -1 || CostsFields[neighbourIndex] == 255)
					{
						continue;
					}
					// Adds the cost of entering the neighbour to the current value, so 3 plus 1
					// gives 4. The sum is cast to ushort, so a total above 65535 wraps.
					ushort neighbourFieldValue = (ushort) (IntegrationFields[currentIndex] + CostsFields[neighbourIndex]);
					
					if (neighbourFieldValue >= IntegrationFields[neighbourIndex])
					{
						continue;
					}

					if (!ProceededIndexes.Contains(neighbourIndex))
					{
						AddToOpenList(neighbourIndex);
					}
					
					SetValueAt(neighbourIndex, neighbourFieldValue);
				}
			}
		}

		private void AddToOpenList(int index)
		{
			OpenList.Enqueue(index);
			ProceededIndexes.Add(ref index);
		}
		
		private void ResetIntegrationFields()
		{
			for (var index = 0; index < IntegrationFields.Length; index++)
			{
				IntegrationFields[index] = ushort.MaxValue;
			}
		}

		private void SetValueAt(int index, ushort value)
		{
			IntegrationFields[index] = value;
		}

		private int GetNeighbourIndex(int x, int y, Direction direction)
		{
			return direction switch
			{
				Direction.N => GetCellIndex(x, y + 1),
				Direction.S => GetCellIndex(x, y - 1),
				Direction.E => GetCellIndex(x - 1, y),
				Direction.W => GetCellIndex(x + 1, y),
				_ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
			};
		}

		private int GetCellIndex(int x, int y)
		{
			if (!IsOutOfBound(x, y))
			{
				return -1;
			}
			
			return GridHelper.CellToIndex(x, y, Width);
		}

		/// <summary>
		/// Returns true when the cell lies inside the grid, so GetCellIndex returns -1 only for
		/// cells outside it.
		/// </summary>
		private bool IsOutOfBound(int x, int y)
		{
			return x >= 0 && x < Width && y >= 0 && y < Width;
		}
	}
}
