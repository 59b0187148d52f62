/*
 * MonoBehaviour that requests A* paths through its Seeker, keeps one claimed current path and
 * reports the outcome through events. FindPath returns early when the component is disabled, the
 * game has not started, A* is unavailable, or the target moved no more than 0.1 from the current
 * end point. Otherwise it cancels the previous request and then clamps the start onto the
 * navigation and starts an ABPath when both ends lie in the map bounds, or hands the request to
 * the expedition path finder. Results on both routes come back to PathFound, which updates the
 * length, fail count and events. A custom traversal provider installed in Awake adds tag penalties
 * that can be switched off.
 */
using Expedition;
using GameInput;
using GameInput.Interfaces;
using Gameplay.Units.Cursors;
using Utilities.Extensions;
using MapOperator.Runtime.Utils.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;
using ZenjectExtensions.Installers;
using Navigation;
using Navigation.Paths;
using Pathfinding;
using Utilities;

namespace Gameplay.Units.Movements
{
    public class PathFinder : MonoBehaviour
    {
        /// <summary>
        /// Traversal cost is the node penalty plus the path's penalty for the node's tag. With
        /// UsePenalty off only the node penalty counts, and tag 2 adds nothing while
        /// WeatherController reports frost.
        /// </summary>
        private class TraversableProvider : ITraversalProvider
        {
            public bool UsePenalty = true;
            
            public uint GetTraversalCost(Path path, GraphNode node)
            {
                return node.Penalty + GetTagPenalty((int)node.Tag, path);
            }

            private uint GetTagPenalty(int tag, Path path)
            {
                if (!UsePenalty)
                {
                    return 0;
                }

                if (tag == 2 && Controllers.Weather.WeatherController.IsFrost)
                {
                    return 0;
                }
                
                // A null path gives zero tag penalty.
                return path?.GetTagPenalty(tag) ?? 0;
            }
        }
        
        /// <summary>
        /// PathFound compares a failed path's error log exactly to this text to tell a cancelled
        /// request from a real failure.
        /// </summary>
        private const string CanceledPath = "Canceled by script (Seeker.CancelCurrentPathRequest)";
        private const float RefreshPathDistance = 0.1f;

        [SerializeField] private Seeker _seeker;

        public bool CalculatePartial = false;

        private bool _pathCallbackInvoked;

        public Path CurrentPath { get; private set; } = null;
        public float CurrentPathLength { get; private set; } = -1f;

        public event System.Action OnPathPending;
        public event System.Action<Path> OnPathFound;
        public event System.Action OnPathFailed;

        public int PathFailCount { get; private set; } = 0;

        /// <summary>
        /// Casts the Seeker's traversal provider, so it works only after Awake has installed a
        /// TraversableProvider.
        /// </summary>
        public bool UsePenalties
        {
            set => ((TraversableProvider)_seeker.traversalProvider).UsePenalty = value;
        }

        public Seeker Seeker => _seeker;

        /// <summary>
        /// No path counts as success, and a path is pending until PathFound has run. After that a
        /// done path with an error fails, and a done path with waypoints succeeds. A path that is
        /// not done, or is done with an empty vectorPath, stays pending.
        /// </summary>
        public PathState PathState
        {
            get
            {
                if (CurrentPath == null)
                {
                    return PathState.Success;
                }

                if (!_pathCallbackInvoked)
                {
                    return PathState.Pending;
                }

                if (CurrentPath.IsDone())
                {
                    if (CurrentPath.error)
                    {
                        return PathState.Failed;
                    }

                    if (!CurrentPath.vectorPath.IsNullOrEmpty())
                    {
                        return PathState.Success;
                    }
                }

                return PathState.Pending;
            }
        }

        private void Awake()
        {
            _seeker.traversalProvider = new TraversableProvider();
        }

        /// <summary>
        /// True only when the current path is an ABPath aimed at this target and it ended in error,
        /// or ended partial while partial results are not allowed; any other target returns false.
        /// </summary>
        public bool IsPathFailed(Vector3 to, bool allowPartial = false)
        {
            if (CurrentPath is ABPath abPath && abPath.originalEndPoint == to)
            {
                if (abPath.error ||
                    abPath.CompleteState == PathCompleteState.Partial)
                {
                    if (abPath.error)
                    {
                        return true;
                    }

                    if (!allowPartial && abPath.CompleteState == PathCompleteState.Partial)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns this component's claim on the path when it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            ReleaseCurrentPath();
        }

        /// <summary>
        /// Forces a new request from the given start to the current end point; does nothing unless
        /// the current path is an ABPath.
        /// </summary>
        public void Repath(Vector3 from)
        {
            if (CurrentPath is ABPath abPath)
            {
                FindPath(from, abPath.originalEndPoint, true);
            }
        }

        /// <summary>
        /// Reused for every in-bounds request instead of allocating a new constraint each time.
        /// </summary>
        private readonly NNConstraint _nnConstraintBuffer = new NNConstraint();

        public void FindPath(Vector3 from, Vector3 to, bool forceRefresh = false)
        {
            if (!enabled)
            {
                return;
            }
            
            if (!GameInitializer.IsGameStarted)
            {
                return;
            }

            if (!SafeAstarPath.TryGet(out var astarPath))
            {
                return;
            }

            // Example: a current end at (10,0,5) and a new target at (10,0,5.05) are 0.05 apart,
            // which is within 0.1, so the request is skipped unless forceRefresh is set.
            if (CurrentPath is ABPath path && (path.originalEndPoint - to).magnitude <= RefreshPathDistance &&
                !forceRefresh)
            {
                return;
            }

            // Cancelling also releases the claimed path, so PathState reads success until a new
            // path is set.
            CancelCurrentPathRequest();
            OnPathPending?.Invoke();

            if (astarPath.logPathResults == PathLog.Heavy)
            {
                $"Requested path {gameObject.name}_{gameObject.GetInstanceID()} length {(from - to).magnitude}"
                    .PrintLogEditorOrDevBuild();
            }

            // Bounds are tested on the XZ plane only.
            bool isStartInBounds = MapEssentials.Map.RawBound.Contains(from.ToVector2XZ());
            bool isTargetInBounds = MapEssentials.Map.RawBound.Contains(to.ToVector2XZ());
            if (isStartInBounds && isTargetInBounds)
            {
                _nnConstraintBuffer.SetSeekerConstraint(_seeker);
                // Lifts the distance limit so that a start far from any node still snaps to the
                // nearest one.
                _nnConstraintBuffer.constrainDistance = false;
                from = from.ClampToNavigation(_nnConstraintBuffer);
                StartPath(from, to, PathFound);
            }
            else
            {
                // Passes PathFound as the callback, so results from this route go through the same
                // bookkeeping.
                ExpeditionPathFinder.Instance.FindPath(from, to, this, PathFound, isStartInBounds, isTargetInBounds);
            }
        }

        /// <summary>
        /// Claims the new ABPath as current before the Seeker runs it, then marks the callback as
        /// not yet invoked so PathState reads pending.
        /// </summary>
        public void StartPath(Vector3 from, Vector3 to, OnPathDelegate onPathDelegate)
        {
            ABPath abPath = ABPath.Construct(from, to);
            abPath.calculatePartial = CalculatePartial;
            SetPath(abPath);
            _seeker.StartPath(abPath, onPathDelegate);
            _pathCallbackInvoked = false;
        }

        public void PathFound(Path p)
        {
            _pathCallbackInvoked = true;
            // A cancelled request drops the claimed path without changing the fail count or
            // raising any event.
            if (p.error && p.errorLog == CanceledPath)
            {
                ReleaseCurrentPath();
                return;
            }

            // A result that is not the current path replaces it and is claimed in its place.
            if (CurrentPath != p)
            {
                SetPath(p);
            }

            if (!p.IsValid())
            {
                CurrentPathLength = -1f;
                // Counts consecutive failures; the next valid path resets the count to zero.
                PathFailCount++;
                OnPathFailed?.Invoke();
                return;
            }

            CurrentPathLength = p.GetTotalLength();
            PathFailCount = 0;
            OnPathFound?.Invoke(p);
        }

        /// <summary>
        /// Releases the old path before claiming the new one, so this component holds at most one
        /// claim.
        /// </summary>
        private void SetPath(Path p)
        {
            ReleaseCurrentPath();
            CurrentPath = p;
            CurrentPath.Claim(this);
        }

        private void ReleaseCurrentPath()
        {
            if (CurrentPath == null)
            {
                return;
            }

            CurrentPath.Release(this);
            CurrentPath = null;
            CurrentPathLength = -1f;
        }

        public void CancelCurrentPathRequest()
        {
            _seeker.CancelCurrentPathRequest();
            ReleaseCurrentPath();
        }
    }
}
