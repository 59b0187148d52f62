/*
 * Keeps, for one worker, the standing positions offered by its current work and marks those whose
 * path failed, so movement can switch to another position. GetWorkPosition matches the current
 * path's end point against the list and, if that path failed, moves on to the next unfailed entry.
 * SetWorkPositions reloads the list on assignment, and RestartWorkPositions clears the failure
 * marks on a repath.
 */
using System.Collections.Generic;
using Gameplay.Units.Characters;
using Pathfinding;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Workers
{
    public class WorkPositionHandler
    {
        private readonly Character _worker;
        private readonly List<WorkPosition> _workPositions = new List<WorkPosition>();

        public WorkPositionHandler(Character worker)
        {
            _worker = worker;
        }

        /// <summary>
        /// Without a current path ending on a listed position, the first position is returned,
        /// which requires at least one position.
        /// </summary>
        public Vector3 GetWorkPosition()
        {
            int indexOfCurrentTarget = -1;
            if (_worker.Movement.PathFinder.CurrentPath is ABPath path)
            {
                indexOfCurrentTarget = GetWorkPositionIndex(path.originalEndPoint);    
            }

            if (indexOfCurrentTarget >= 0)
            {
                var workPosition = _workPositions[indexOfCurrentTarget];
                if (_worker.Movement.PathFinder.IsPathFailed(workPosition.Position))
                {
                    workPosition.PathFailed = true;
                    _workPositions[indexOfCurrentTarget] = workPosition;
                    
                    return GetNextValidWorkPosition(indexOfCurrentTarget);
                }

                return _workPositions[indexOfCurrentTarget].Position;
            }

            return _workPositions[0].Position;
        }


        /// <summary>
        /// Walks forward and wraps around past the end; if every other entry failed, the start
        /// index's own position is returned.
        /// </summary>
        private Vector3 GetNextValidWorkPosition(int startIndex)
        {
            int i = _workPositions.NextLoopedIndex(startIndex);
            while (_workPositions[i].PathFailed && i != startIndex)
            {
                i = _workPositions.NextLoopedIndex(i);
            }
            return _workPositions[i].Position;
        }

        /// <summary>
        /// A value type, so entries are changed by copying, editing and writing back into the list.
        /// </summary>
        struct WorkPosition
        {
            public Vector3 Position;
            public bool PathFailed;

        }

        public void RestartWorkPositions()
        {
            for (var i = 0; i < _workPositions.Count; i++)
            {
                var workPosition =  _workPositions[i];
                workPosition.PathFailed = false;
                _workPositions[i] = workPosition;
            }
        }

        private int GetWorkPositionIndex(Vector3 workPosition)
        {
            for (int i = 0; i < _workPositions.Count; i++)
            {
                if (_workPositions[i].Position == workPosition)
                {
                    return i;
                }
            }

            return -1;
        }




        public void SetWorkPositions(Work work)
        {
            _workPositions.Clear();
            foreach (var position in work.GetWorkPositions(_worker))
            {
                _workPositions.Add(new WorkPosition() {Position = position});
            }
        }

        /// <summary>
        /// An enterable work is unavailable only when it is the movement target and that path
        /// failed; otherwise one unfailed position is enough.
        /// </summary>
        public bool IsPathToWorkAvailable()
        {
            if (!_worker.WorkModule.HasWork)
            {
                return true;
            }

            if (!_worker.WorkModule.CurrentWork.Enterable.IsNull())
            {
                
                return _worker.WorkModule.CurrentWork.Enterable != _worker.Movement.EnterableTarget || !_worker.Movement.PathFailed;
            }

            foreach (var workPosition in _workPositions)
            {
                if (!workPosition.PathFailed)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
