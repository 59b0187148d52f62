/*
 * Builds a flow field over a square grid. Awake sizes the grid and allocates persistent native
 * arrays, and SetCost edits single cell costs. StartGenerateFlowField runs the integration job and
 * then the flow job, blocks until both finish, and turns each cell's direction index into a
 * Vector3 that the gizmos draw. Refresh reallocates the arrays that depend on grid size, and
 * OnDestroy releases the persistent ones.
 */
using Navigation.FlowFields.Jobs;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Utilities.Grids;

namespace Navigation.FlowFields
{
	public class FlowFieldsManager : MonoBehaviour
	{
		[SerializeField] private Settings _settings;
		private int _width;
		
		private NativeArray<byte> _costField;
		private NativeArray<ushort> _integrationField;
		private NativeArray<int3> _directions;
		
		private Vector3[] _flowField;
		
		[SerializeField] private int _targetX;
		[SerializeField] private int _targetY;

		private void Awake()
		{
			// Cells per side, rounded up so the grid covers GridSize; for example, GridSize 100
			// with CellSize 3 gives 34 per side, or 1156 cells.
			_width = Mathf.CeilToInt((float)_settings.GridSize / _settings.CellSize);
			InitializeCostField();
			_integrationField = new NativeArray<ushort>(_width * _width, Allocator.Persistent);
			_flowField = new Vector3[_width * _width];
			InitializeDirections();
		}
		
		public void Refresh()
		{
			_width = Mathf.CeilToInt((float)_settings.GridSize / _settings.CellSize);
			InitializeCostField();
			_integrationField.Dispose();
			_integrationField = new NativeArray<ushort>(_width * _width, Allocator.Persistent);
			_flowField = new Vector3[_width * _width];
		}

		private void OnDestroy()
		{
			_costField.Dispose();
			_integrationField.Dispose();
			_directions.Dispose();
		}

		private void InitializeCostField()
		{
			if (_costField.IsCreated)
			{
				_costField.Dispose();
			}
			// Every cell starts at cost 1; the integration job treats cost 255 as impassable.
			_costField = new NativeArray<byte>(_width * _width, Allocator.Persistent);
			for (var i = 0; i < _costField.Length; i++)
			{
				_costField[i] = 1;
			}
		}

		private void InitializeDirections()
		{
			// Nine entries copied from CompassDirections and truncated to int. The flow job reads
			// x and z as grid offsets and falls back to index 0 when no neighbour is better.
			_directions = new NativeArray<int3>(9, Allocator.Persistent);
			for (var i = 0; i < 9; i++)
			{
				var direction = DirectionsHelper.CompassDirections[i];
				_directions[i] = new int3((int)direction.x, (int)direction.y, (int)direction.z);
			}
		}
		
		public void StartGenerateFlowField()
		{
			var integrationFieldJob = new UpdateIntegrationFieldJob()
			{
				Width = _width,
				CostsFields = _costField,
				IntegrationFields = _integrationField,
				OpenList = new NativeQueue<int>(Allocator.TempJob),
				ProceededIndexes = new NativeList<int>(Allocator.TempJob),
				TargetX = _targetX,
				TargetY = _targetY,
			};
			
			var flowFieldJob = new UpdateFlowFieldJob(_width, _settings.CellSize)
			{
				Directions = _directions,
				IntegrationField = _integrationField,
				FlowField = new NativeArray<byte>(_width * _width, Allocator.TempJob)
			};
			
			var handle = integrationFieldJob.Schedule();
			// Passing the integration job's handle makes this job wait for a finished integration
			// field; the inner batch count is 1.
			var flowHandle = flowFieldJob.Schedule(_width * _width, 1, handle);
			// Blocks until both jobs finish, so the TempJob containers can be read below and then
			// disposed within this same call.
			flowHandle.Complete();
			
			for (var i = 0; i < flowFieldJob.FlowField.Length; i++)
			{
				byte dist = flowFieldJob.FlowField[i];
				_flowField[i] = DirectionsHelper.CompassDirections[dist];
			}
			
			integrationFieldJob.OpenList.Dispose();
			integrationFieldJob.ProceededIndexes.Dispose();
			flowFieldJob.FlowField.Dispose();
		}

		public void SetCost(int index, byte cost)
		{
			_costField[index] = cost;
		}

		private void OnDrawGizmosSelected()
		{
			for (var x = 0; x < _width; x++)
			{
				for (var y = 0; y < _width; y++)
				{
					var cellIndex = GridHelper.CellToIndex(x, y, _width);
					var pos = GridHelper.CellToWorldPosition(x, y, _settings.CellSize);
					GizmosE.DrawWireQuadXZ(pos, Quaternion.identity, Vector2.one * _settings.CellSize);
					
					Gizmos.DrawLine(pos, pos + _flowField[cellIndex] * 5);
					Gizmos.DrawCube(pos + _flowField[cellIndex] * 5, Vector3.one);
				}
			}
		}

		[System.Serializable]
		private struct Settings
		{
			public int GridSize;
			public int CellSize;
		}
	}
}
