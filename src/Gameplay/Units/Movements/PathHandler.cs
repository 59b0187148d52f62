/*
 * Waypoint list with a running total of the distances between consecutive points, kept in step as
 * points are set, replaced or removed from the front. The first point is the next target. Front
 * removals never drop the last point, so a non-empty path stays non-empty until ClearPath.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Units.Movements
{
    public class PathHandler
    {
        private readonly List<Vector3> _vectorPath = new List<Vector3>();
        private float _pathLength;
        public IReadOnlyList<Vector3> Path => _vectorPath;
        public float PathLength => _pathLength;

        public bool HavePath => _vectorPath.Count > 0;

        public void SetPath(Vector3 endPoint)
        {
            ClearPath();
            _vectorPath.Add(endPoint);
        }

        public void SetPath(IReadOnlyList<Vector3> path)
        {
            ClearPath();
            for (int i = 0; i < path.Count; i++)
            {
                _vectorPath.Add(path[i]);
                if (_vectorPath.Count > 1)
                {
                    // Adds each segment as it is appended, so PathLength excludes the approach
                    // from the unit to the first point.
                    _pathLength += (_vectorPath[^1] - _vectorPath[^2]).magnitude;
                }
            }
        }

        /// <summary>
        /// Adjusts the total by the new last segment minus the old one. Example: points (0,0,0),
        /// (3,0,0) with length 3, replaced by (0,0,4), give 3 + 4 - 3 = 4.
        /// </summary>
        public void ReplaceOrAddLastPoint(Vector3 point)
        {
            if (_vectorPath.Count > 0)
            {
                if (_vectorPath.Count > 1)
                {
                    _pathLength += (point - _vectorPath[^2]).magnitude - (_vectorPath[^1] - _vectorPath[^2]).magnitude;
                }
                _vectorPath[^1] = point;
            }
            else
            {
                // A single point has no segment, so the length stays 0.
                _vectorPath.Add(point);
            }
        }

        /// <summary>
        /// Inserts points at every distance step starting on the first segment, and moves on to the
        /// next segment when the leftover piece becomes shorter than distance. It stops as soon as
        /// the stretch ahead is not longer than distance. New points lie on the existing segments,
        /// so the stored length stays correct.
        /// </summary>
        public void AddPoints(float distance)
        {
            if (_vectorPath.Count <= 1)
            {
                return;
            }

            Vector3 p1 = _vectorPath[0];
            int p1Index = 0;
            Vector3 p2 = _vectorPath[1];

            while (Vector3.Distance(p1, p2) > distance)
            {
                Vector3 v = (p2 - p1).normalized * distance;
                Vector3 newPos = p1 + v;
                _vectorPath.Insert(p1Index + 1, newPos);
                p1 = newPos;
                p1Index++;
                if (Vector3.Distance(p1, p2) < distance && _vectorPath.Count > p1Index + 2)
                {
                    p1 = p2;
                    p1Index++;
                    p2 = _vectorPath[p1Index + 1];
                }
            }
        }

        public void ClearPath()
        {
            _vectorPath.Clear();
            _pathLength = 0f;
        }

        /// <summary>
        /// Drops leading points while the position projects onto or beyond the end of the first
        /// segment, so the unit ends up between point 0 and point 1.
        /// </summary>
        public void MovePathCursorCloseTo(Vector3 position)
        {
            while (_vectorPath.Count > 1)
            {
                if (VectorMath.ClosestPointOnLineFactor(_vectorPath[0], _vectorPath[1], position) < 1f)
                {
                    break;
                }

                RemoveFirstPoint();
            }
        }
        
        public void RemovePointsCloseTo(Vector3 position, float distance)
        {
            while (_vectorPath.Count > 1 && (_vectorPath[0] - position).magnitude < distance)
            {
                RemoveFirstPoint();
            }
        }
        
        /// <summary>
        /// Subtracts the removed segment's length; when only one point is left, nothing is removed.
        /// </summary>
        public void RemoveFirstPoint()
        {
            if (_vectorPath.Count <= 1)
            {
                return;
            }

            float v = (_vectorPath[0] - _vectorPath[1]).magnitude;
            _pathLength -= v;
            _vectorPath.RemoveAt(0);
        }
        
    }
}
