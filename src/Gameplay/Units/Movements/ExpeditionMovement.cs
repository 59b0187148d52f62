/*
 * Moves a transform along a path from ExpeditionPathFinder by advancing a PathInterpolator cursor
 * by Speed times the gameplay delta on each Move call. The owner has to call Move every tick. A
 * latch makes OnTargetReached fire only once per target. SetTarget ignores new destinations within
 * 10 units of the current end point.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Expedition;
using Gameplay.Units.Movements.Paths;
using Pathfinding.Util;
using UnityEngine;

namespace Gameplay.Units.Movements
{
	public class ExpeditionMovement : MonoBehaviour
	{
		[SerializeField] private PathDrawer _pathDrawer;
		private readonly PathInterpolator _pathInterpolator = new PathInterpolator();
		private readonly List<Vector3> _path = new List<Vector3>();
		private readonly List<Vector3> _remainingPath = new List<Vector3>();
		public float Speed;
		private PathInterpolator.Cursor _cursor;
		private bool _targetReached;
		public event Action OnSetTarget;
		public event Action OnTargetReached;

		/// <summary>
		/// A default cursor, such as the one set by Teleport, is invalid, so it counts as having
		/// reached its target.
		/// </summary>
		public bool TargetReached =>
			!_cursor.valid
			|| _cursor.remainingDistance <= 0;

		public Vector3 Target => TargetReached ? transform.position : _cursor.endPoint;

		public PathDrawer PathDrawer => _pathDrawer;

		public void Move()
		{
			if (TargetReached)
			{
				// The latch makes repeated Move calls after arrival raise the event only once,
				// until SetTarget clears it.
				if (!_targetReached)
				{
					OnTargetReached?.Invoke();
					_targetReached = true;
				}

				return;
			}

			// The cursor clamps to the path, so overshooting ends the path on a later
			// TargetReached check.
			_cursor.distance += Speed * TimeController.GameplayDeltaTime;
			transform.position = _cursor.position;
			_remainingPath.Clear();
			_cursor.GetRemainingPath(_remainingPath);
			if (_pathDrawer)
				_pathDrawer.UpdatePath(transform.position, _remainingPath);
		}

		public void SetTarget(Vector3 destination)
		{
			if (_cursor.valid)
				if ((destination - _cursor.endPoint).sqrMagnitude < 100)
					return;

			// When no path is found, the current cursor and target stay in place.
			if (!ExpeditionPathFinder.Instance.FindPath(transform.position, destination, _path))
				return;

			_targetReached = false;
			_pathInterpolator.SetPath(_path);
			_cursor = _pathInterpolator.start;
			OnSetTarget?.Invoke();
		}

		public void Teleport(Vector3 position)
		{
			transform.position = position;
			// Resetting the cursor drops the old path, so later Move calls treat the object as
			// arrived.
			_cursor = default(PathInterpolator.Cursor);
			OnTargetReached?.Invoke();
			_targetReached = true;
		}
	}
}
