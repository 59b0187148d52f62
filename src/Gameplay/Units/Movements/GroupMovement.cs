/*
 * Steers a Group as one unit by requesting a single path from its PathFinder. When the path is
 * found, it goes to the vehicle's movement if the group has a vehicle, and otherwise to every
 * character's movement with a per-character end point. That end point is either the enterable
 * target's closest entrance or a formation point from FindCharactersPoints. On each CustomUpdate
 * the group checks its enterable target, follows the leading movement or occupied building,
 * matches speeds, draws the line and retries a failed path after 10 seconds. FixedUpdate pushes
 * stored end points to nearby characters, and tag masks from SetTraversableTagState are merged
 * into the seeker on every destination request.
 */
using Controllers;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using Gameplay.Units.Movements.Paths;
using Gameplay.Vehicles;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using System;
using System.Collections.Generic;
using Expedition;

namespace Gameplay.Units.Movements
{
    [RequireComponent(typeof(Group))]
    public class GroupMovement : MonoBehaviour, IUpdatable
	{
		/// <summary>
		/// Seconds that a path must stay failed before Repath runs again.
		/// </summary>
		private const float TimeToRepathFailedPath = 10;

		[SerializeField] private Group _group;
		[SerializeField] private bool _killGroupWhenPathFailing;
		[SerializeField] private PathDrawer _pathDrawer;
		[SerializeField] private PathFinder _pathFinder;
		[SerializeField] private Seeker _seeker;
		/// <summary>
		/// While false, SetDestination does nothing, so MoveTo clears the target but starts no path
		/// request.
		/// </summary>
		[NonSerialized] public bool Enable = true;

		private IEnterable _enterableTarget;
		/// <summary>
		/// When set, every character heads to this one entrance instead of its own end point.
		/// </summary>
		private Vector3? _enterablePathPoint;
		/// <summary>
		/// Per-character destinations from MoveTo(List), indexed like Characters; they are used
		/// only while their count equals the character count.
		/// </summary>
		private readonly List<Vector3> _endPoints = new List<Vector3>();
		/// <summary>
		/// Holds formation points from PathFound; GetEndPointsBuffer hands out this same list after
		/// clearing it.
		/// </summary>
		private readonly List<Vector3> _endPointsBuffer = new List<Vector3>();
        private float _timeWithFailedPath;
        public bool PathIsPartial
		{
			get
			{
				// Only ABPath results can report Partial; any other path type reads as not
				// partial.
				if (_pathFinder.CurrentPath is ABPath abPath)
					return abPath.CompleteState == PathCompleteState.Partial;
				return false;
			}
		}

		public bool CalculatePartialPaths
		{
			set => _pathFinder.CalculatePartial = value;
		}

		/// <summary>
		/// True only when the last found path was Complete; a partial or failed path stops
		/// FixedUpdate from refreshing end points.
		/// </summary>
		public bool CanUseEndPoints { get; private set; }
		public float AveragePathLength { get; private set; }
		public IEnterable EnterableTarget => _enterableTarget;

		public Vector3 Position
		{
			get => transform.position;
			private set => transform.position = value;
		}

		public Vector3 Destination
		{
			// The requested end point is returned, not the clamped one; with no ABPath the current
			// position is returned.
			get
			{
				var abPath = _pathFinder.CurrentPath as ABPath;
				if (abPath == null)
					return Position;

				return abPath.originalEndPoint;
			}
		}

		public bool CurrentPathFailed => _pathFinder.PathState == PathState.Failed;
		public PathFinder PathFinder => _pathFinder;
		public Seeker Seeker => _seeker;
		/// <summary>
		/// Bit masks with one bit per navigation tag, set by SetTraversableTagState and applied in
		/// SetDestination.
		/// </summary>
		private int _untranslatableTags;
		private int _traversableTags;

		private void Awake()
        {
            // Path results arrive through these events, so _pathFinder must be assigned before
            // Awake.
            _pathFinder.OnPathFound += PathFound;
            _pathFinder.OnPathFailed += PathFailed;
        }

		private Movement GetCurrentMovement()
		{
			// A vehicle's movement leads when present; otherwise the first character leads, so
			// this needs at least one character.
			return !_group.VehicleHandler.HaveVehicle()
				? _group.Characters[0].Movement
				: _group.VehicleHandler.Vehicle.Movement;
		}

		public bool TryGetLastPathPoint(out Vector3 point)
		{
			point = Vector3.zero;
			// The last vector point is read only after a successful search; otherwise point stays
			// zero and false is returned.
			if (_pathFinder.PathState == PathState.Success)
			{
				var path = _pathFinder.CurrentPath.vectorPath;
				point = path[path.Count - 1];
				return true;
			}

			return false;
		}

		public void Teleport(Vector3 position)
		{
			// Stopping first cancels any pending request, so a late path result cannot move the
			// characters away again.
			StopMoving();
			foreach (var character in _group.Characters)
			{
				character.Movement.Teleport(position);
				character.Movement.SetTarget(_group.Enterable);
			}

			// The group transform takes the first character's resulting position, so group and
			// leader agree after the teleport.
			if (_group.Characters.Count > 0)
				position = _group.Characters[0].Movement.Position;

			Position = position;
			_group.Pointer.Billboard.Refresh();
			if (_group.Fraction != Fraction.Player)
				_group.RefreshTarget();
		}

		public void FindCharactersPoints(Vector3 origin, List<Vector3> result, bool clampToNavMesh = true)
        {
	        // Entries are appended, not replaced. The first character gets origin itself and each
	        // later one an offset point, so the list grows by exactly the character count.
	        result.Add(origin);
			var count = _group.Characters.Count;
	        for (var i = 1; i < count; i++)
	        {
		        result.Add(PathFollower.GetCharacterPoint(origin, _group.Characters[i]));
	        }
        }

        public void CustomUpdate()
        {
            // A group with no characters is skipped, because every later step reads Characters[0]
            // or divides by the count.
            if (_group.Characters.Count <= 0)
                return;

            ValidateEnterableTarget();
            UpdateGroupPosition();
            MatchGroupSpeed();
            DrawPath();
            RepathInCaseOfFail();
        }

        private void ValidateEnterableTarget()
        {
            // When the group may no longer go to the target, the target is cleared and null is
            // pushed to every character.
            if (_enterableTarget.IsNull() || _group.CanGoToEnterable(_enterableTarget))
                return;

            _enterableTarget = null;
            MarkEnterableAsTarget();
        }

        private void FixedUpdate()
        {
            UpdateEndPoints();
        }

        private void UpdateEndPoints()
        {
	        if (!CanUseEndPoints)
		        return;

	        // The entrance point takes priority; without it, the stored end points are used only
	        // when there is one per character.
	        bool enterablePathPointValid = _enterablePathPoint != null;
            bool validEndPoints = _endPoints.Count != 0 && _endPoints.Count == _group.Characters.Count;
            if (!enterablePathPointValid && !validEndPoints)
                return;

            for (int i = 0; i < _group.Characters.Count; ++i)
            {
	            var destination = enterablePathPointValid ? (_enterablePathPoint.Value) : (_endPoints[i]);
                // 100 * 100 means within 100 units; a character 150 units away keeps its current
                // path target.
                if ((_group.Characters[i].Movement.Position - destination).sqrMagnitude < 100 * 100)
                {
                    _group.Characters[i].Movement.PathFollower.UpdatePathTarget(destination);
                }
            }
        }

        private void RepathInCaseOfFail()
        {
            if (_pathFinder.PathState == PathState.Failed)
            {
                // The timer adds Time.deltaTime while the path is failed, and any other state
                // resets it, so only a failure lasting past 10 seconds triggers Repath.
                _timeWithFailedPath += Time.deltaTime;
                if (_timeWithFailedPath > TimeToRepathFailedPath)
                {
                    _timeWithFailedPath = 0;
                    Repath();
                }
            }
            else
            {
                _timeWithFailedPath = 0;
            }
        }

        private void DrawPath()
        {
            if (_pathDrawer == null)
                return;

            // Once the leading movement arrives, the line is removed instead of being redrawn.
            if (GetCurrentMovement().HasReachedDestination())
            {
                _pathDrawer.DestroyLine();
                return;
            }

            _pathDrawer.UpdatePath(GetCurrentMovement().GetPathStartPosition(Destination), GetCurrentMovement().Path);
        }

        private void MatchGroupSpeed()
        {
            // Every character takes the first character's speed modifier, so the group moves at
            // one pace.
            float groupSpeedModifier = _group.Characters[0].Movement.SpeedModifier;
            AveragePathLength = 0;
            for (int i = 0; i < _group.Characters.Count; ++i)
            {
                Character character = _group.Characters[i];
                character.Movement.SetTempSpeedModifier(groupSpeedModifier);
                AveragePathLength += character.Movement.PathFollower.PathLength;
            }

            // Path lengths of 10, 20 and 30 give an average of 20.
            AveragePathLength /= _group.Characters.Count;
        }

        private void UpdateGroupPosition()
        {
	        var building = _group.GetOccupiedBuilding();
	        // While the group occupies a building, it sits at the building instead of following
	        // the leading movement.
	        transform.position = building == null ? _group.Movement.GetCurrentMovement().Position : building.transform.position;
        }

        private void PathFound(Path path)
		{
			// Unity's null check on a destroyed object catches results that arrive after this
			// object was destroyed.
			if (!gameObject)
				return;

			if (_group.IsEmpty()) 
				return;

			CanUseEndPoints = path.CompleteState == PathCompleteState.Complete;
			// With a vehicle, only the vehicle gets the path; character targets and end points are
			// left untouched.
			if (_group.VehicleHandler.HaveVehicle())
			{
				_group.VehicleHandler.Vehicle.Movement.SetTarget(EnterableTarget);
				_group.VehicleHandler.Vehicle.Movement.PathFinder.PathFound(path);
				return;
			}

			_enterablePathPoint = null;
			_endPointsBuffer.Clear();
			// The entrance is chosen from the path's final vertex; without an enterable, formation
			// points are built around that vertex, one per character.
			if (!_enterableTarget.IsNull())
				_enterablePathPoint = _enterableTarget.GetClosestEntrance(path.vectorPath[path.vectorPath.Count - 1]);
			else
				FindCharactersPoints(path.vectorPath[path.vectorPath.Count - 1], _endPointsBuffer);
			for (var i = 0; i < _group.Characters.Count; ++i)
			{
				var character = _group.Characters[i];
				character.Movement.SetTarget(EnterableTarget);
				character.Movement.PathFinder.PathFound(path);
				// Index i in the buffer matches character i, because FindCharactersPoints added
				// one point per character.
				character.Movement.PathFollower.ForceUpdatePathTarget(_enterablePathPoint ?? _endPointsBuffer[i]);
			}

			// End points are applied at once instead of waiting for the next FixedUpdate.
			UpdateEndPoints();
		}

		private void PathFailed()
		{
			// Every failure stops the characters and disables end points; logging starts only once
			// the fail count passes 5, so on the sixth failure and each one after it.
			CanUseEndPoints = false;
			_enterablePathPoint = null;
			foreach (var character in _group.Characters)
			{
				character.Movement.StopMoving();
			}

			if (_pathFinder.PathFailCount <= 5)
				return;
			if (_killGroupWhenPathFailing)
			{
				LogPrinter.PrintLogErrorEditorOrDevBuild(
					$"Path failed more than five time for {gameObject.name}, killing group");
				_group.KillAllCharacters();
			}
			else
			{
				LogPrinter.PrintLogErrorEditorOrDevBuild($"Path failed more than five time for {gameObject.name}");
			}
		}

		public void MoveTo(Vehicle vehicle, bool takeIt = true)
		{
			// The vehicle is marked to be taken after the path request, and only when takeIt is
			// true.
			MoveTo(vehicle.GetPosition());
			if (takeIt)
				_group.VehicleHandler.VehicleToTake = vehicle;
		}

		public void Teleport(Building building)
		{
			foreach (Character character in _group.Characters)
			{
				character.ExitEnterableImmediately();
			}

			// Characters leave at once, the group moves to a random entrance and the characters
			// enter at once, then MoveTo makes the building the enterable target.
			Teleport(building.GetEntrances().GetRandom());
			
			foreach (Character character in _group.Characters)
			{
				character.EnteredEnterableImmediately(building);
			}
			
			MoveTo(building);
		}

		public void MoveTo(Group group)
		{
			// A group inside an enterable is chased by targeting that enterable rather than the
			// group's position.
			if (group.IsInsideEnterable())
			{
				MoveTo(group.Enterable);
				return;
			}

			MoveTo(group.Position);
		}

		public void MoveTo(Vector3 position)
		{
			ResetTarget();
			SetDestination(position);
		}

		public void MoveTo(List<Vector3> endPoints)
		{
			ResetTarget();
			_endPoints.AddRange(endPoints);
			// The list must not be empty: the path goes to the first point, and each character
			// later gets its own entry once counts match.
			SetDestination(endPoints[0]);
		}

		public void MoveTo(IEnterable enterable)
		{
			ResetTarget();
			_group.Pointer.SetTargetType(true);
			if (_pathDrawer != null)
				_pathDrawer.SetLineType(_group.TargetHandler.HasTarget() ? LineType.Attack : LineType.Normal);
			_enterableTarget = enterable;
			MarkEnterableAsTarget();
			// With a vehicle, the group drives to a driveway point instead of the entrance and
			// parks there.
			if (_group.VehicleHandler.HaveVehicle())
            {
                var destination = GetVehicleDriveWayPoint();
                var entrance = enterable.GetClosestEntrance(Position);
                // If the entrance is farther than ParkingPointMaxDistance from the driveway point,
                // a point is taken along the entrance-to-driveway segment at the fraction max
                // distance / length; with a length of 20 and a max of 8 the fraction is 0.4.
                if (Vector3.Distance(entrance, destination) > _group.ParkingPointMaxDistance)
                {
                    var segment = new Segment3(entrance, destination);
                    var point = segment.GetPoint(_group.ParkingPointMaxDistance / segment.Length);
                    LayerMask parkingMask = LayerMask.GetMask("Building", "Obstacle", "Tower", "Farmland", "Wall", "Gate", "Vehicles");
                    // The ray starts 1000 units above the candidate and looks for buildings,
                    // obstacles, walls, gates, farmland, towers or vehicles; the candidate is used
                    // only where none is hit.
                    if (!Physics.Raycast(point + new Vector3(0,1000,0), transform.TransformDirection(Vector3.down),
                        out var hit, Mathf.Infinity, parkingMask))
                    {
                        destination = point;
                    }
                }

                // A destination equal to the group position means the vehicle is already parked,
                // so no path is requested and the vehicle is left waiting, except for an
                // ExpeditionTilerTile.
                if (destination != _group.Position)
                {
                    SetDestination(destination);
                }
                else
                {
	                if (enterable is not ExpeditionTilerTile)
		                _group.VehicleHandler.LeaveWaitingVehicle();
                }

                return;
            }

			// Without a vehicle, the path goes to the entrance closest to the group's own
			// position.
			SetDestination(enterable.GetClosestEntrance(_group.Position));
			MarkEnterableAsTarget();
		}

		private void MarkEnterableAsTarget()
		{
			for (int i = 0; i < _group.Characters.Count; ++i)
			{
				_group.Characters[i].Movement.SetTarget(_enterableTarget);
			}
		}

		private Vector3 GetVehicleDriveWayPoint()
		{
			// A driveway end outside the map bounds is returned unchanged.
			if (MapEssentials.Map.Bound.Contains(_enterableTarget.GetDrivewayEndPosition().ToVector2XZ()))
			{
				var enterabeleDrivewayEnd = _enterableTarget.GetDrivewayEndPosition();
				var enterableEntrance = _enterableTarget.GetClosestEntrance(enterabeleDrivewayEnd);
				var enterableEntrance2d = new Vector2(enterableEntrance.x, enterableEntrance.z);
				var enterabeleDrivewayEnd2d = new Vector2(enterabeleDrivewayEnd.x, enterabeleDrivewayEnd.z);
				var position2d = new Vector2(_group.Position.x, _group.Position.z);
				// Within 6 units on the XZ plane of the driveway end, the group position is
				// returned, which tells MoveTo the group is already there.
				if (Vector2.Distance(position2d, enterabeleDrivewayEnd2d) <= 6.0)
				{
					return _group.Position;
				}

				// A driveway end closer than 6 units to the entrance is pushed out to 9 units from
				// the entrance in the same direction.
				if (Vector2.Distance(enterableEntrance2d, enterabeleDrivewayEnd2d) < 6.0)
				{
					var direction = enterabeleDrivewayEnd2d - enterableEntrance2d;
					direction.Normalize();
					direction *= 9f;
					enterabeleDrivewayEnd2d = enterableEntrance2d + direction;
				}

				var point = enterabeleDrivewayEnd2d;
				// Up to 10 random points within 6 units are tried, and the first one more than 2
				// units from the entrance is kept; if all fail, the driveway end is used.
				for (int i = 0; i < 10; i++)
				{
					point = enterabeleDrivewayEnd2d + UnityEngine.Random.insideUnitCircle * 6f;
					if (Vector2.Distance(point, enterableEntrance2d) > 2f)
					{
						break;
					}

					point = enterabeleDrivewayEnd2d;
				}

				// The result keeps the driveway end's height and is clamped to the navigation
				// area.
				return new Vector3(point.x,
					enterabeleDrivewayEnd.y,
					point.y).ClampToNavigation();
			}

			return _enterableTarget.GetDrivewayEndPosition();
		}

		public void StopMoving()
        {
            // The pending request is cancelled and all movement stops, but the enterable target is
            // kept.
            _pathFinder.CancelCurrentPathRequest();
            if (_group.VehicleHandler.HaveVehicle())
	            _group.VehicleHandler.Vehicle.Movement.StopMoving();
            foreach (var character in _group.Characters)
            {
	            character.Movement.StopMoving();
	        }
            _group.Pointer.SetTargetType(false);
            _endPoints.Clear();
		}

        private void ResetTarget()
        {
            // The target is cleared without cancelling a running path request.
            _group.Pointer.SetTargetType(false);
            _endPoints.Clear();
            _enterableTarget = null;
        }

		private void SetDestination(Vector3 destination)
		{
			if (!Enable)
				return;
			
			// Asking again for the current Destination does not start a new search.
			if (Destination == destination)
				return;

			var movement = GetCurrentMovement();
			// Tags come from the leading movement, then the group masks force bits on and off:
			// movement tags 0101 with traversable 0010 and untranslatable 0001 give (0101 | 0010)
			// & ~0001 = 0110.
			_seeker.traversableTags = movement.Seeker.traversableTags;
			_seeker.tagPenalties = movement.Seeker.tagPenalties;
			_seeker.traversableTags |= _traversableTags;
			_seeker.traversableTags &= ~_untranslatableTags;
			
			// The vehicle is told about the request before the search starts.
			if (_group.VehicleHandler.HaveVehicle())
				_group.VehicleHandler.Vehicle.MoveRequested(_pathFinder);
			_pathFinder.FindPath(movement.GetPathStartPosition(destination), destination, false);
		}

		public bool IsMoving()
		{
			// The leading movement is checked first, then each character.
			if (GetCurrentMovement().IsMoving())
				return true;

			return IsAnyCharacterMoving();
		}

		public bool IsAnyCharacterMoving()
		{
			for (int i = _group.Characters.Count - 1; i >= 0; --i)
			{
				if (_group.Characters[i].Movement.IsMoving())
					return true;
			}

			return false;
		}

		public bool HasReachedDestination()
		{
			// Nothing counts as arrived unless the current search succeeded; after that the
			// vehicle decides, and an empty group has arrived.
			if (_pathFinder.PathState != PathState.Success)
				return false;

			if (_group.VehicleHandler.HaveVehicle())
				return _group.VehicleHandler.Vehicle.Movement.HasReachedDestination();

			if (_group.IsEmpty())
				return true;

			// Player groups need every character to arrive; other groups check only the first
			// character.
			if (_group.Fraction == Fraction.Player)
			{
				var reachedDestination = true;
				for (int i = 0; i < _group.Characters.Count; ++i)
				{
					if (!_group.Characters[i].Movement.HasReachedDestination())
					{
						reachedDestination = false;
						break;
					}
				}

				return reachedDestination;
			}
			else
			{
				return _group.Characters[0].Movement.HasReachedDestination();
			}
		}

        public List<Vector3> GetEndPointsBuffer()
        {
            _endPointsBuffer.Clear();
            return _endPointsBuffer;
        }

		public void EnableSeparation()
		{
			foreach (Character character in _group.Characters)
			{
				character.Movement.SeparateFromNeighbours = true;
			}
		}

		public void DisableSeparation()
		{
			foreach (Character character in _group.Characters)
			{
				character.Movement.SeparateFromNeighbours = false;
			}
		}

		private void OnValidate()
		{
            
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.blue;
			Vector3 position = transform.position;
			Gizmos.DrawWireSphere(position, _group.Radius);
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(position, _group.ClearanceRadius);
			Gizmos.color = Color.grey;
		}

		/// <summary>
		/// navTag is a bit index, so tag 3 maps to bit 8; setting a tag in one mask clears it in
		/// the other.
		/// </summary>
		public void SetTraversableTagState(int navTag, bool state)
		{
			if (state)
			{
				_traversableTags |= (1 << navTag);
				_untranslatableTags &= ~(1 << navTag);
			}
			else
			{
				_traversableTags &= ~(1 << navTag);
				_untranslatableTags |= (1 << navTag);
			}
		}

		public void Repath()
		{
			// Every movement is stopped, then a new search runs from the leading movement's start
			// position to the current Destination.
			if (_group.IsEmpty())
				return;

			if (_group.VehicleHandler.HaveVehicle())
			{
				_group.VehicleHandler.Vehicle.Movement.StopMoving();
			}
			foreach(var character in _group.Characters)
			{
				character.Movement.StopMoving();
			}

			_pathFinder.Repath(GetPathStartPosition(Destination));
		}

		public Vector3 GetPathStartPosition(Vector3 destination)
		{
			return GetCurrentMovement().GetPathStartPosition(destination);
		}

		public void MoveToEnterable()
		{
            // Does nothing when there is no enterable target; otherwise it repeats MoveTo for the
            // stored target.
            if (EnterableTarget.IsNull())
                return;

			MoveTo(EnterableTarget);
		}
	}
}
