/*
 * Decides, for a group of the Infected fraction, whether it should attack a wall instead of
 * walking around it. Update starts a path request to the group's target when the target has moved
 * more than 10 units, or when the last path was partial, no wall is chosen and RefreshIntervalGts
 * of gameplay time has passed. Graph updates and target changes force a refresh by setting the
 * previous position to infinity. FindBlockingWall stores that path's length and partial state,
 * then requests a second path with an extra traversable tag. OnWallPathFound compares the two and,
 * when going around looks too costly, GetWallOnPath walks the second path to set Wall and
 * AttackDirection. A null Wall means no wall is chosen.
 */
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Rebuilding.Walls;
using Gameplay.Units.Orders;
using MapEssentials;
using Pathfinding;
using Utilities;
using Utilities.Extensions;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Gameplay.Units.Movements
{
    public class WallOnPathFinder: GraphModifier
    {
        /// <summary>
        /// Compared against TimeController.GameplayTime in ShouldForceRefresh.
        /// </summary>
        private const float RefreshIntervalGts = 10f;

        /// <summary>
        /// A separate seeker keeps these searches off the group's movement seeker. Its parameters
        /// are copied from that seeker before each request.
        /// </summary>
        [SerializeField] private Seeker _wallSeeker;
        [SerializeField] private Group _group;
        [SerializeField] private LayerMask _wallLayer;

        /// <summary>
        /// Only 3 hits fit here, so non-alloc casts ignore any hits beyond the third.
        /// </summary>
        private readonly RaycastHit[] _raycastResults = new RaycastHit[3];
        private readonly Collider[] _overlapSphereResults = new Collider[3];

        private Wall _wall;
        public Wall Wall
        {
            get => _wall;
            private set
            {
                LogPrinter.PrintLogEditor($"{_group.name} wall set to {value}");
                _wall = value;
            }
        }

        /// <summary>
        /// While true, FindBlockingWall stops before either choosing or clearing Wall.
        /// </summary>
        public bool WallIsAttacked = false;
        public Vector3 AttackDirection { get; private set; }

        /// <summary>
        /// Written by FindBlockingWall and read by OnWallPathFound and ShouldForceRefresh.
        /// </summary>
        private bool _pathToTargetWithWallsIsPartial;
        private float _pathLengthToTargetWithWalls;

        private float _lastRefreshTime;
        /// <summary>
        /// Set to positive infinity to force a new request on the next Update, because the squared
        /// distance then exceeds 100.
        /// </summary>
        private Vector3 _previousTargetPosition;

        /// <summary>
        /// Points of the second path, consumed by GetWallOnPath and drawn as gizmos.
        /// </summary>
        private readonly List<Vector3> _lastPath = new List<Vector3>();
        
        void Update()
        {
            if(_group.TargetHandler.Target.IsNull())
                return;

            var targetPosition = _group.TargetHandler.Target.Position;

            // A squared-distance threshold of 100 means the target has moved more than 10 units.
            if((_previousTargetPosition - targetPosition).sqrMagnitude > 100 || ShouldForceRefresh())
            {
                _previousTargetPosition = targetPosition;
                _lastRefreshTime = TimeController.GameplayTime;

                _wallSeeker.CopyParameters(_group.Movement.Seeker);
				ABPath path = ABPath.Construct(_group.Movement.GetPathStartPosition(_group.TargetHandler.Target.Position),
					_group.TargetHandler.Target.Position, null);
                // A partial result still reports a length when the target is unreachable, and that
                // partial state drives the wall decision.
                path.calculatePartial = true;
                _wallSeeker.StartPath(path, FindBlockingWall);
            }
        }

        /// <summary>
        /// Retries on a timer only while the last path was partial and no wall has been chosen yet.
        /// </summary>
        bool ShouldForceRefresh()
        {
            if(!_pathToTargetWithWallsIsPartial)
                return false;

            if(Wall)
                return false;

            return TimeController.GameplayTime - _lastRefreshTime > RefreshIntervalGts;
        }

        public override void OnGraphsPostUpdate()
        {
            base.OnGraphsPostUpdate();
            _previousTargetPosition = Vector3.positiveInfinity;
        }

        public void OnTargetChanged()
        {
            Wall = null;

            if(_group.TargetHandler.Target.IsNull())
                return;

            _previousTargetPosition = Vector3.positiveInfinity;
        }

        /// <summary>
        /// Ignores groups other than Infected and empty groups. It cancels any pending request on
        /// the wall seeker before reusing it for the second search.
        /// </summary>
        private void FindBlockingWall(Path path)
        {
            if(_group.Fraction != Fraction.Infected)
                return;

            if(_group.IsEmpty())
                return;

            _wallSeeker.CancelCurrentPathRequest();

            // Reset to infinity, so after an errored path the short-path check below cannot clear
            // the wall.
            _pathLengthToTargetWithWalls = Mathf.Infinity;
            var pathLength = (path as ABPath);
            if(pathLength == null)
                return;
            if(!pathLength.error)
            {
                _pathToTargetWithWallsIsPartial = path.CompleteState == PathCompleteState.Partial;
                _pathLengthToTargetWithWalls = path.GetTotalLength();
            }

            // Skips the decision when both the target point and the group lie outside the map
            // bounds.
            if (!Map.Bound.Contains(GetTargetPoint().ToVector2XZ()) &&
                !Map.Bound.Contains(_group.Movement.Position.ToVector2XZ()))
                return;

            if (WallIsAttacked == true)
                return;

            LogPrinter.PrintLogEditor($"{_group.name} Path length to target with walls {_pathLengthToTargetWithWalls}");

            // A complete path shorter than the minimal distance means walking around is cheap
            // enough.
            if(!_pathToTargetWithWallsIsPartial && _pathLengthToTargetWithWalls < _group.Draft.TargetSelectionModifiers.MinimalDirectlyPathDistanceToCompare)
            {
                Wall = null;
                return;
            }

            // The requested end point, not where a partial path stopped.
            var targetPosition = pathLength.originalEndPoint;

            _wallSeeker.CopyParameters(_group.Movement.Seeker);
            // Sets bit 16 in the tag mask so the second search may also cross nodes carrying that
            // tag.
            _wallSeeker.traversableTags |= 16;
            var seekerStartPos = _group.Position.ClampToNavigation();
            LogPrinter.PrintLogEditor("Requested path from wall finder");
            _wallSeeker.StartPath(seekerStartPos, targetPosition, OnWallPathFound);
        }

        /// <summary>
        /// Looks for a wall in two cases. First, the first path was complete but longer than the
        /// maximal distance. Second, the first path was partial, or this path's length times
        /// WallPathLengthModifer is still shorter than the first path. Example: modifier 2 and a
        /// length of 30 give 60, which is below a first-path length of 80, so a wall is sought. In
        /// every other case Wall is cleared.
        /// </summary>
        private void OnWallPathFound(Path path)
        {
            var pathLength = (path as ABPath);
            if(pathLength == null)
                return;

            if(pathLength.error)
                return;
            
            var pathLengthWithoutWalls = pathLength.vectorPath.GetLength();
            _lastPath.Clear();
            // Stored before any return below, so GetWallOnPath always walks the latest second
            // path.
            _lastPath.AddRange(pathLength.vectorPath);

            LogPrinter.PrintLogEditor($"{_group.name} Path length to target without walls {pathLengthWithoutWalls}");

            if (!_pathToTargetWithWallsIsPartial &&
                _pathLengthToTargetWithWalls > _group.Draft.TargetSelectionModifiers.MaximalDirectlyPathDistanceToCompare)
            {
                GetWallOnPath();
                return;
            }

            var wallPathIsLonger = pathLengthWithoutWalls * _group.Draft.TargetSelectionModifiers.WallPathLengthModifer < _pathLengthToTargetWithWalls;

            if (_pathToTargetWithWallsIsPartial || wallPathIsLonger)
            {
                GetWallOnPath();
                return;
            }

            Wall = null;
        }

        private void OnWallPathFoundRaycast(Path path)
        {
            var pathLength = (path as ABPath);
            if(pathLength == null)
                return;
            
            var pathLengthWithoutWalls = pathLength.error == true ? 0f : pathLength.vectorPath.GetLength();

            if(pathLengthWithoutWalls > 0f && pathLengthWithoutWalls < _group.Draft.TargetSelectionModifiers.MinimalDirectlyPathDistanceToCompare)
            {
                Wall = null;
                return;
            }

            var raycastResults = new RaycastHit[1000];
            var direction = pathLength.originalEndPoint - _group.Position;
            var distance = direction.magnitude;
            var raycastResultsAmount = Physics.RaycastNonAlloc(_group.Position, direction.normalized, raycastResults, distance, LayerMask.GetMask("Wall"));

            if (raycastResultsAmount == 0)
            {
                Wall = null;
                return;
            }

            var wallFoundDistance = float.MaxValue;
            RaycastHit? closestWall = null;
            for(var i = 0; i < raycastResultsAmount; ++i)
            {
                if (raycastResults[i].distance < wallFoundDistance)
                {
                    if (raycastResults[i].transform.gameObject.layer == LayerMask.NameToLayer("Wall") &&
                        raycastResults[i].collider.GetComponentInParent<Wall>().CanBeTargeted(_group))
                    {
                        wallFoundDistance = raycastResults[i].distance;
                        closestWall = raycastResults[i];
                    }
                }
            }

            if(closestWall.HasValue && closestWall.Value.transform.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                if(pathLengthWithoutWalls != 0f && !(pathLengthWithoutWalls > _group.Draft.TargetSelectionModifiers.MaximalDirectlyPathDistanceToCompare))
                    return;

                Wall = closestWall.Value.collider.GetComponentInParent<Wall>();
                AttackDirection = Wall.Segment.Center - pathLength.originalStartPoint;
                return;
            }

            Wall = null;
        }

        /// <summary>
        /// Priority order: an order that overrides target selection, then the current target, then
        /// any current order, then the movement destination.
        /// </summary>
        private Vector3 GetTargetPoint()
        {
            var targetHandlerCurrentOrder = _group.OrdersHandlers.CurrentOrder;
            if (targetHandlerCurrentOrder != null && targetHandlerCurrentOrder.PriorityOverTargetSelector)
            {
                return _group.OrdersHandlers.CurrentOrder.GetTargetPosition();
            }

            if (_group.TargetHandler.HasTarget())
                return _group.TargetHandler.Target.Position;

            if (_group.OrdersHandlers.CurrentOrder != null)
                return _group.OrdersHandlers.CurrentOrder.GetTargetPosition();

            return _group.Movement.Destination;
        }

        /// <summary>
        /// Also cancels a pending search, so a late callback cannot set a wall right after it is
        /// cleared.
        /// </summary>
        public void ClearWall()
        {
            _wallSeeker.CancelCurrentPathRequest();
            Wall = null;
        }

        /// <summary>
        /// Walks consecutive path points raised by 1 unit. At each point it checks for a wall
        /// within radius 2, then sphere-casts toward the next point. The first targetable wall
        /// becomes Wall, with AttackDirection from that point to the wall segment's centre. If no
        /// wall is found, Wall keeps its previous value.
        /// </summary>
        private void GetWallOnPath()
        {
            if(_lastPath.IsNullOrEmpty())
            {
                Debug.LogWarning("Wall can't be found without previous finding path");
                return;
            }

            const float radius = 2f;
            
            for(int i = 0; i < _lastPath.Count - 1; i++)
            {
                Vector3 start = _lastPath[i].SetY(_lastPath[i].y + 1);
                
                // Check for existing walls at the current position
                if (GetWallAtPosition(start, radius))
                    return;

                // The offset from start to the next point, which gives the cast's direction and
                // length.
                Vector3 end = _lastPath[i + 1].SetY(_lastPath[i + 1].y + 1) - start;
                var resultsSize = Physics.SphereCastNonAlloc(start, radius, end.normalized, _raycastResults, end.magnitude, _wallLayer);
                if (resultsSize > 0)
                {
                    for (int j = 0; j < resultsSize; j++)
                    {
                        RaycastHit raycastResult = _raycastResults[j];
                        // Only a Wall component on the hit collider's own GameObject counts, and
                        // only if CanBeTargeted accepts this group.
                        if (raycastResult.collider != null && raycastResult.collider.TryGetComponent(out Wall wall)
                                                           && wall.CanBeTargeted(_group))
                        {
                            Wall = wall;
                            AttackDirection = Wall.Segment.Center - start;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same targetability test as the sphere cast, but for walls already overlapping the given
        /// point. Only the first 3 overlaps are examined.
        /// </summary>
        private bool GetWallAtPosition(Vector3 position, float radius)
        {
            int results = Physics.OverlapSphereNonAlloc(position, radius, _overlapSphereResults, _wallLayer);
            if(results > 0)
            {
                for(int j = 0; j < results; j++)
                {
                    if(_overlapSphereResults[j].TryGetComponent(out Wall wall) && wall.CanBeTargeted(_group))
                    {
                        Wall = wall;
                        AttackDirection = Wall.Segment.Center - position;
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Draws the stored second path in yellow when the object is selected in the editor.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if(_lastPath == null)
                return;
            
            Gizmos.color = Color.yellow;
            
            for(int i = 0; i < _lastPath.Count - 1; i++)
            {
                Gizmos.DrawLine(_lastPath[i], _lastPath[i + 1]);
            }
        }

        private class PathLengthResult
        {
            public float PathLength;
        }
    }
}
