/*
 * Steers a unit along waypoints held in a PathHandler and returns, on each call, the point it
 * should move toward. GetTarget uses plain waypoint following, or, for a character in a group, a
 * per-character formation point offset from each intermediate waypoint. Both modes drop waypoints
 * as they are passed and clear the path once the last one is within 0.1. Paths are set from a
 * single end point or from a point list, which PathHandler.AddPoints subdivides by
 * _pathPointsSeparation. Raycasts pick the gate or no-gate layer mask from tag 30 in the Seeker's
 * traversable tags.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using Sirenix.OdinInspector;
using UnityEngine;
using Gameplay.Units.Characters;
using Utilities.Extensions;
using MapOperator.Runtime.Utils.Geometry;

namespace Gameplay.Units.Movements
{
    public class PathFollower : MonoBehaviour
    {
        [SerializeField] private float _forwardDistance = 1f;
        [SerializeField] private float _pathPointsSeparation = 2f;
        [SerializeField] private Character _character;

        private readonly PathHandler _pathHandler = new PathHandler();
        private bool _hasCharacter;
        private Func<GraphNode, bool> _cachedCanTravers;

        public IReadOnlyList<Vector3> Path => _pathHandler.Path;

        public bool HavePath => _pathHandler.HavePath;

        /// <summary>
        /// Adds the straight distance from the character to the first waypoint to the stored length
        /// between waypoints.
        /// </summary>
        public float PathLength
        {
            get
            {
                float len = _pathHandler.PathLength;
                if (_hasCharacter && _pathHandler.HavePath)
                {
                    len += (_pathHandler.Path[0] - _character.Position).magnitude;
                }

                return len;
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (!HavePath)
            {
                return;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, _pathHandler.Path[0]);
            for (int i = 0; i < _pathHandler.Path.Count - 1; i++)
            {
                Gizmos.DrawLine(_pathHandler.Path[i], _pathHandler.Path[i + 1]);
            }
        }

        private void Awake()
        {
            _hasCharacter = _character != null;

            // Creates the delegate once so LineCast does not allocate a new one on every call.
            _cachedCanTravers = CanTravers;
        }


        public void SetPath(Vector3 end)
        {
            _pathHandler.SetPath(end);
        }

        /// <summary>
        /// Example: with separation 2, the points (0,0,0) and (5,0,0) become (0,0,0), (2,0,0),
        /// (4,0,0), (5,0,0).
        /// </summary>
        public void SetPath(IReadOnlyList<Vector3> path)
        {
            _pathHandler.SetPath(path);
            _pathHandler.AddPoints(_pathPointsSeparation);
        }

        public void ClearPath()
        {
            _pathHandler.ClearPath();
        }

        public Vector3 GetTarget(Vector3 position, float maxSpeedPerFrame)
        {
            if (!_hasCharacter || !_character.IsInGroup)
            {
                return GetDefaultTarget(position, maxSpeedPerFrame);
            }

            return GetCharacterInGroupTarget(position, maxSpeedPerFrame);
        }

        private Vector3 GetDefaultTarget(Vector3 position, float maxSpeedPerFrame)
        {
            if (!HavePath)
            {
                return position;
            }

            // A lone waypoint is the final destination: within 0.1 of it the path is cleared and
            // the unit holds its position.
            if (_pathHandler.Path.Count == 1)
            {
                if (Vector3.Distance(_pathHandler.Path[0], position) < 0.1f)
                {
                    _pathHandler.ClearPath();
                    return position;
                }

                return _pathHandler.Path[0];
            }

            return MoveNext(position, _pathHandler.Path[0], maxSpeedPerFrame);
        }

        private Vector3 GetCharacterInGroupTarget(Vector3 position, float maxSpeedPerFrame)
        {
            _character.Group.Characters.IndexOf(_character);
            if (!_pathHandler.HavePath)
            {
                return position;
            }

            Vector3 targetPoint;
            if (_pathHandler.Path.Count == 1)
            {
                targetPoint = _pathHandler.Path[0];
            }
            else
            {
                // Intermediate waypoints are shifted to this character's formation point; the last
                // waypoint is used as is.
                targetPoint = GetCharacterPoint(_pathHandler.Path[0], _character);
            }

            if (_pathHandler.Path.Count == 1)
            {
                if (Vector3.Distance(targetPoint, position) < 0.1f)
                {
                    _pathHandler.ClearPath();
                }

                return targetPoint;
            }

            return MoveNext(position, targetPoint, maxSpeedPerFrame);
        }

        /// <summary>
        /// Looks ahead twice the per-frame speed toward the target. When the look-ahead projects
        /// onto or past the target, or the unit sits on it, the first waypoint is dropped and
        /// GetTarget runs again on the next one. Example: speed 0.5, position (0,0,0) and target
        /// (0.8,0,0) give a look-ahead of (1,0,0), which lies past the end, so that waypoint is
        /// removed.
        /// </summary>
        private Vector3 MoveNext(Vector3 position, Vector3 target, float maxSpeed)
        {
            // Zero speed returns the current position and leaves the path unchanged.
            if (maxSpeed == 0)
            {
                return position;
            }

            Vector3 dir = (target - position).normalized * (maxSpeed * 2f);
            if (dir == Vector3.zero)
            {
                _pathHandler.RemoveFirstPoint();
                return GetTarget(position, maxSpeed);
            }

            Vector3 forwardPosition = position + dir;
            Closest.PointSegment(forwardPosition, position, target, out float factor);

            if (factor >= 1f)
            {
                _pathHandler.RemoveFirstPoint();
                return GetTarget(position, maxSpeed);
            }

            return forwardPosition;
        }

        /// <summary>
        /// Offsets origin by the character's FormationPoint scaled by half the group radius, and
        /// stops at the first raycast hit. Example: radius 4 and FormationPoint (1,0,0) give origin
        /// + (2,0,0) unless something blocks the ray.
        /// </summary>
        public static Vector3 GetCharacterPoint(Vector3 origin, Character character)
        {
            float radius = character.Group.Radius * 0.5f;
            
            Vector3 destination = character.Movement.FormationPoint * radius;

            Vector3 v = destination;
            
            // Bit 30 clear means tag 30 is not traversable (see CanTravers), which selects the
            // mask that includes gates.
            bool includeGates = ((byte) (character.Movement.Seeker.traversableTags >> 30 ) & 1) == 0;
            
            if (Physics.Raycast(origin, v, out var hit, v.magnitude,
                    includeGates ? LayersUtils.WithGates : LayersUtils.WithoutGates))
            {
                return hit.point;
            }

            return destination + origin;
        }

        private bool RayCast(Vector3 origin, Vector3 target)
        {
            Vector3 v = target - origin;

            bool includeGates = ((byte) (_character.Movement.Seeker.traversableTags >> 30 ) & 1) == 0;
            return Physics.Raycast(origin, v, out _, v.magnitude,
                includeGates ? LayersUtils.WithGates : LayersUtils.WithoutGates);
        }

        private bool LineCast(Vector3 origin, Vector3 target)
        {
            return AstarPath.active.data.recastGraph.Linecast(origin, target, out _, null, _cachedCanTravers);
        }

        private bool CanTravers(GraphNode node)
        {
            return (node.Walkable && ((_character.Movement.Seeker.traversableTags >> (int) node.Tag) & 1) != 0);
        }

        /// <summary>
        /// Distance from the position to the first waypoint plus the length along the remaining
        /// waypoints.
        /// </summary>
        public float GetRemainingPathLength(Vector3 position)
        {
            if (!HavePath)
            {
                return 0f;
            }

            return (_pathHandler.Path[0] - position).magnitude + _pathHandler.Path.GetLength();
        }


        /// <summary>
        /// Moves the final waypoint, or adds one to an empty path, without any visibility check.
        /// </summary>
        public void ForceUpdatePathTarget(Vector3 newTarget)
        {
            _pathHandler.ReplaceOrAddLastPoint(newTarget);
        }

        /// <summary>
        /// Replaces the whole path with a single direct point only when the raycast from the path
        /// head, or from the character when there is no path, to the new target hits nothing;
        /// otherwise the path is kept.
        /// </summary>
        public void UpdatePathTarget(Vector3 newTarget)
        {
            if (!_hasCharacter)
            {
                // Requires a character, since the raycast reads its Seeker tags and position.
                throw new Exception("Use only for characters");
            }

            Vector3 pathHead = _pathHandler.HavePath ? _pathHandler.Path[0] : _character.Movement.Position;
            if (!RayCast(pathHead, newTarget))
            {
                _pathHandler.ClearPath();
                _pathHandler.ReplaceOrAddLastPoint(newTarget);
            }
        }

        public void MovePathCursorCloseTo(Vector3 position)
        {
            _pathHandler.MovePathCursorCloseTo(position);
        }
    }
}
