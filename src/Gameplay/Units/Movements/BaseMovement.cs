/*
 * Abstract base for movement that keeps destination bookkeeping and routes a PathFinder
 * component's found, failed and failing events into subclass hooks. SetDestination stores the raw
 * request, optionally clamps it onto navigation, and clears the reached flag. CustomUpdate then
 * raises DestinationReached once the subclass's HasReachedDestination holds. Repath asks the path
 * finder for the stored destination, while SetPath skips searching and hands a ready list straight
 * to OnPathFound.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units.Movements.Paths;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities.Extensions;

namespace Gameplay.Units.Movements
{
    [RequireComponent(typeof(PathFinder), typeof(RepathModifier))]
    public abstract class BaseMovement : MonoBehaviour
    {
        protected const float ReachDistance = 1;

        [FormerlySerializedAs("_defaultPathFinder")] [SerializeField]
        private PathFinder _pathFinder;

        [SerializeField] private RepathModifier _repathModifier;

        public abstract Vector3 Position { get; protected set; }
        public Vector3 RawDestination { get; private set; }
        private Vector3 _destination;
        public Vector3 Destination => _destination;

        /// <summary>
        /// Set by subclasses; while it is true, PathFailed reports failure whatever the path finder
        /// state.
        /// </summary>
        protected bool DestinationOutSideMap;

        public event Action OnPathFailedAction;

        public bool UsePenalties
        {
            get => _pathFinder.UsePenalties;
            set => _pathFinder.UsePenalties = value;
        }

        public bool PathFailed => DestinationOutSideMap || _pathFinder.PathState == PathState.Failed;
        public PathState PathState => _pathFinder.PathState;

        /// <summary>
        /// One shared instance: every NnConstraint read refreshes its seeker constraint and returns
        /// the same object.
        /// </summary>
        private readonly NNConstraint _nnConstraint = NNConstraint.Default;
        
        public bool RepathModiferState
        {
            set => _repathModifier.enabled = value;
        }

        public Seeker Seeker => _pathFinder.Seeker;

        public NNConstraint NnConstraint
        {
            get
            {
                _nnConstraint.SetSeekerConstraint(Seeker);
                return _nnConstraint;
            }
        }

        protected virtual void Awake()
        {
            // Overrides the serialized reference; RequireComponent guarantees the component
            // exists.
            _repathModifier = GetComponent<RepathModifier>();

            _pathFinder.OnPathFound += OnPathFound;
            _pathFinder.OnPathFailed += OnPathFailed;
            _pathFinder.OnPathFailing += OnPathFailing;
        }

        protected virtual void OnDestroy()
        {
        }

        protected abstract void OnPathFound(List<Vector3> path);
        protected abstract void OnPathFailing();

        protected virtual void OnPathFailed()
        {
            OnPathFailedAction?.Invoke();
        }

        public virtual void CustomUpdate()
        {
            // The reached flag makes DestinationReached fire once per destination until
            // SetDestination clears it.
            if (HasReachedDestination() && ReachedDestination == false)
                DestinationReached();
        }

        public void Repath()
        {
            // Vector3.zero is treated as no destination, so a destination exactly at the origin is
            // never repathed.
            if (Destination == Vector3.zero) return;
            if (_pathFinder.enabled == false) return;
            _pathFinder.FindPath(Destination);
        }

        public void SetDestinationReached()
        {
            DestinationReached();
        }

        public event Action OnDestinationReached;

        protected virtual void DestinationReached()
        {
            ReachedDestination = true;
            OnDestinationReached?.Invoke();
        }
        

        protected bool IsNear(Vector3 target)
        {
            // One-argument calls resolve to this overload, so they use ReachDistance 1 rather than
            // the other overload's 0.1 default.
            return IsNear(target, ReachDistance);
        }

        protected bool IsNear(Vector3 target, float distance = 0.1f)
        {
            return (Position - target).magnitude < distance;
        }

        public virtual void MoveTo(Vector3 destination)
        {
            SetDestination(destination, true);
        }

        protected virtual void SetDestination(Vector3 destination, bool clampDestination = true)
        {
            // Compared against the raw request, so repeating it does nothing, not even resetting
            // the reached flag.
            if(RawDestination == destination)
                return;
            RawDestination = destination;
            if (clampDestination) 
                destination = Utilities.PathfindingUtils.ClampToNavigation(destination, NnConstraint);
            _destination = destination;
            ReachedDestination = false;
        }


        public void SetPath(List<Vector3> path)
        {
            if(path.IsNullOrEmpty())
                return;
            
            // The path's last point becomes the destination without clamping.
            SetDestination(path[^1], false);
            
            // A single-point path gets the current position prepended, which changes the caller's
            // list.
            if(path.Count == 1)
                path.Insert(0, Position);
            
            OnPathFound(path);
        }

        public virtual void StopMoving()
        {
            SetDestination(Position, false);
            // Marks the destination reached directly, so stopping never raises
            // OnDestinationReached.
            ReachedDestination = true;
            if(_pathFinder.IsNull() == false)
                _pathFinder.CancelCurrentPathRequest();
        }

        public abstract bool HasReachedDestination();

        
        private bool ReachedDestination { get; set; }
        public void SetPathFindingState(bool state) => _pathFinder.enabled = state;
    }
}
