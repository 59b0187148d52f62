/*
 * Central scheduler for jobs. Works and subworks arrive through SignalBus signals, are kept in
 * lists and are ticked each frame by CustomUpdate. Idle workers are tracked in a set kept in step
 * with each worker's WorkModule assignment events, and their count is published through a static
 * property and a static event. AssignWorkersSignal picks the nearest idle worker for a given work,
 * while FindWorkSignal looks for a work for a given idle worker, ranking candidates with
 * WorkBaseComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using UnityEngine;
using WorkBase = Gameplay.Units.Player.Workers.WorkSystem.WorkBase;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem
{
    [UsedImplicitly]
    public class WorkController : IUpdatable , IDisposable
    {
        /// <summary>
        /// Static and shared across instances; Dispose sets it to null, dropping every subscriber.
        /// </summary>
        public static event Action<int> OnAvailableWorkersCountChange;
        public event Action OnAvailableWorkerInsideEnterableChange;

        public IReadOnlyCollection<Character> AvailableWorkers => _availableWorkers;
        public IReadOnlyList<WorkBase> Works => _works;
        /// <summary>
        /// Mirrors _availableWorkers.Count and is refreshed in OnAvailableWorkersCountChanged.
        /// </summary>
        public static int AvailableWorkersCount { get; private set; }

        private readonly List<WorkBase> _works = new List<WorkBase>();
        private readonly List<SubWork> _subworks = new List<SubWork>();
        private readonly HashSet<Character> _availableWorkers = new HashSet<Character>();
        /// <summary>
        /// Reused for every sort; its fields are set before each sort and cleared after it.
        /// </summary>
        private readonly WorkBaseComparer _workBaseComparer = new WorkBaseComparer();
        
        public WorkController(SignalBus signalBus)
        {
            signalBus.Subscribe<AssignWorkersSignal>(AssignWorkers);
            signalBus.Subscribe<FindWorkSignal>(FindWork);
            signalBus.Subscribe<WorkCreatedSignal>(AddWork);
            signalBus.Subscribe<SubWorkCreatedSignal>(AddSubwork);
        }
        
        public void Dispose()
        {
            OnAvailableWorkersCountChange = null;
        }

        private void AddWork(WorkCreatedSignal workCreatedSignal)
        {
            var work = workCreatedSignal.Work;
            _works.Add(work);
            
            work.OnDone += RemoveWork;
            work.OnDeleted += RemoveWork;
        }
        
        private void RemoveWork(WorkBase work)
        {
            // A paused work stays in the list with its handlers attached and keeps receiving
            // CustomUpdate, so a later done or delete event can still remove it once it is no
            // longer paused.
            if (work.IsPaused) return;
            
            _works.Remove(work);
            
            work.OnDone -= RemoveWork;
            work.OnDeleted -= RemoveWork;
        }
        
        private void AddSubwork(SubWorkCreatedSignal subworkCreatedSignal)
        {
            var subWork = subworkCreatedSignal.subWork;
            _subworks.Add(subWork);
            
            subWork.OnDeleted += RemoveSubwork;
        }
        
        private void RemoveSubwork(SubWork subWork)
        {
            _subworks.Remove(subWork);
            
            subWork.OnDeleted -= RemoveSubwork;
        }
        
        public void CustomUpdate()
        {
            // Count is re-read on each pass, so the loops do not throw if an update adds or
            // removes entries.
            for (var i = 0; i < _works.Count; i++)
            {
                _works[i].CustomUpdate();
            }
            
            for (var i = 0; i < _subworks.Count; i++)
            {
                _subworks[i].CustomUpdate();
            }
        }
        
        /// <summary>
        /// Subscribes to the worker's assignment events so availability follows them, then tries to
        /// mark the worker available right away.
        /// </summary>
        public void AddWorker(Character worker)
        {
            worker.WorkModule.OnWorkerUnassigned += AddAvailableWorker;
            worker.WorkModule.OnWorkerUnassignedFromAreaWork += AddAvailableWorker;
            worker.WorkModule.OnWorkerAssignedToAreaWork += RemoveAvailableWorker;
            worker.WorkModule.OnWorkAssigned += RemoveAvailableWorker;
            
            AddAvailableWorker(worker);
        }
        
        public void OnWorkerDestroyed(Character worker)
        {
            RemoveAvailableWorker(worker);
            
            worker.WorkModule.OnWorkerUnassigned -= AddAvailableWorker;
            worker.WorkModule.OnWorkerUnassignedFromAreaWork -= AddAvailableWorker;
            worker.WorkModule.OnWorkerAssignedToAreaWork -= RemoveAvailableWorker;
            worker.WorkModule.OnWorkAssigned -= RemoveAvailableWorker;
        }

        /// <summary>
        /// Raises both change events even when the worker was not in the set.
        /// </summary>
        private void RemoveAvailableWorker(Character worker)
        {
            _availableWorkers.Remove(worker);
            worker.OnEnteredEnterable -= WorkerEnteredEnterable;
            worker.OnExitedEnterable -= WorkerExitedEnterable;
            
            OnAvailableWorkerInsideEnterableChange?.Invoke();
            OnAvailableWorkersCountChanged();
        }

        private void AssignWorkers(AssignWorkersSignal signal)
        {
            for (var i = 0; i < signal.Amount; i++)
            {
                AssignWorker(signal.WorkBase);
            }
        }

        private void AssignWorkers(WorkBase work, int amount)
        {
            for (var i = 0; i < amount; i++)
            {
                AssignWorker(work);
            }
        }

        private void AssignWorker(WorkBase workBase)
        {
            // With no idle workers the request is dropped without notice.
            if (_availableWorkers.Count == 0) return;

            var workPosition = workBase.GetPosition();
            Character closestWorker = null;
            var closestWorkerSqrDistance = float.MaxValue;
            
            // Picks the smallest squared distance to the work position; on ties the worker met
            // first wins, and HashSet iteration order is unspecified.
            foreach (var availableWorker in _availableWorkers)
            {
                var availableWorkerToWorkSqrDistance = Vector3.SqrMagnitude(availableWorker.Position - workPosition);

                if (availableWorkerToWorkSqrDistance < closestWorkerSqrDistance)
                {
                    closestWorker = availableWorker;
                    closestWorkerSqrDistance = availableWorkerToWorkSqrDistance;
                }
            }

            workBase.AddWorker(closestWorker);
        }

        /// <summary>
        /// Rejects workers with an area work, logs an error for one that still has a current work,
        /// and warns on duplicates; only a newly added worker is subscribed to enter and exit
        /// events and counted.
        /// </summary>
        private void AddAvailableWorker(Character worker)
        {
            if (worker.WorkModule.HasAreaWork) return;
            
            if(worker.WorkModule.CurrentWork != null)
            {
                Debug.LogError("AddAvailableWorker worker.CurrentWork!=null"); 

                return;
            }
            
            if (!_availableWorkers.Add(worker))
            {
                Debug.LogWarning("Worker is already available"); 

                return;
            }

            // A worker already inside an enterable when it becomes idle gets the same notification
            // it would get on entering.
            if (worker.IsInsideEnterable())
            {
                WorkerEnteredEnterable(worker, worker.Enterable);
            }
            
            worker.OnEnteredEnterable += WorkerEnteredEnterable;
            worker.OnExitedEnterable += WorkerExitedEnterable;
            OnAvailableWorkersCountChanged();
        }

        private void WorkerEnteredEnterable(Character character, IEnterable enterable)
        {
            OnAvailableWorkerInsideEnterableChange?.Invoke();
        }
        
        private void WorkerExitedEnterable(Character character, IEnterable arg2)
        {
            OnAvailableWorkerInsideEnterableChange?.Invoke();
        }

        private void OnAvailableWorkersCountChanged()
        {
            AvailableWorkersCount = _availableWorkers.Count;
            
            OnAvailableWorkersCountChange?.Invoke(_availableWorkers.Count);
        }

        public bool HaveFreeWorkers()
        {
            return _availableWorkers.Count > 0;
        }

        /// <summary>
        /// Only idle workers may look for work; with no previous work the first work in list order
        /// that accepts the worker is taken, otherwise the ranked search runs.
        /// </summary>
        private void FindWork(FindWorkSignal findWorkSignal)
        {
            var worker = findWorkSignal.Worker;
            if (!_availableWorkers.Contains(worker))
            {
                Debug.LogWarning("Can't find work for not available worker");
                return;
            }

            var previousWork = findWorkSignal.PreviousWork;

            if (previousWork == null)
            {
                FindWork(worker);
            }
            else
            {
                FindWork(worker, previousWork, findWorkSignal.PreviousAreaWork);
            }
        }

        private void FindWork(Character worker)
        {
            foreach (var workBase in _works)
            {
                if (workBase.AddWorker(worker)) break;
            }
        }

        /// <summary>
        /// First tries to follow the structure the worker just built. Failing that, it sorts all
        /// works by WorkBaseComparer and offers the worker to each in turn, skipping the previous
        /// work itself and, when the worker came from an area work, every work that is not an area
        /// work.
        /// </summary>
        private void FindWork(Character worker, WorkBase previousWork, AreaWork previousAreaWork)
        {
            
            if (AssignToWorkRelatedWithPreviousWork(worker, previousWork)) return;

            // using calls the comparer's Dispose at the end, clearing its worker and work
            // references after the sort.
            using (_workBaseComparer)
            {
                _workBaseComparer.Worker = worker;
                _workBaseComparer.PreviousAreaWork = previousAreaWork;
                _workBaseComparer.PreviousWork = previousWork;
                _works.Sort(_workBaseComparer);
            }
            
            foreach (var workBase in _works)
            {
                if(previousAreaWork != null && !(workBase is AreaWork)) continue;
                
                if (workBase == previousWork) continue;
                
                if (workBase.AddWorker(worker)) break;
            }
        }

        /// <summary>
        /// Succeeds only when the previous work was a BuildStructureWork whose structure has moved
        /// on to another current work that accepts the worker; an unchanged current work is only
        /// logged.
        /// </summary>
        private static bool AssignToWorkRelatedWithPreviousWork(Character worker,  WorkBase previousWork)
        {
            if (!(previousWork is BuildStructureWork buildStructureWork)) return false;
            if (buildStructureWork.Structure.CurrentWork == null) return false;
            if (buildStructureWork.Structure.CurrentWork == previousWork)
            {
                Debug.Log("Current work didn't changed");
            }
            else
            {
                if(buildStructureWork.Structure.CurrentWork.AddWorker(worker)) return true;
            }

            return false;
        }
        
        /// <summary>
        /// Orders works for one worker: nulls last; equal EmploymentType by preferred area type,
        /// then by distance; differing types put the previous work's type first, then lower
        /// EmploymentType values first.
        /// </summary>
        private class WorkBaseComparer : IComparer<WorkBase>, IDisposable
        {
            public Character Worker;
            public WorkBase PreviousWork;
            public AreaWork PreviousAreaWork;
            public int Compare(WorkBase x, WorkBase y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    
                    return 1;
                }

                if (y == null)
                {
                    return -1;
                }

                // When the worker came from an area work, area works sharing its AreaWorkType go
                // before area works of another type; otherwise closer works go first.
                if (x.EmploymentType() == y.EmploymentType())
                {
                    if (PreviousAreaWork != null)
                    {
                        if (x is AreaWork wb1)
                        {
                            if (y is AreaWork wb2)
                            {
                                if (wb1.AreaWorkType != wb2.AreaWorkType)
                                {
                                    if (wb1.AreaWorkType == PreviousAreaWork.AreaWorkType) return -1;
                                    if (wb2.AreaWorkType == PreviousAreaWork.AreaWorkType) return 1;
                                }
                            }
                        }
                        
                    }

                    var x1 = DistanceToWork(x);
                    var y1 = DistanceToWork(y);
                    
                    
                    if (x1 == y1)
                    {
                        return 0;
                    }

                    if (x1 < y1)
                    {
                        return -1;
                    }

                    return 1;
                }
                
                // PreviousWork is non-null on this path because FindWork only sorts when a
                // previous work exists.
                if (x.EmploymentType() == PreviousWork.EmploymentType())
                {
                    return -1;
                }

                if (y.EmploymentType() == PreviousWork.EmploymentType())
                {
                    return 1;
                }

                if (x.EmploymentType() < y.EmploymentType())
                {
                    return -1;
                }

                return 1;
            }

            /// <summary>
            /// Measures costMagnitude in Pathfinding Int3 units from the worker to the first
            /// position a Work offers it or to an AreaWork's position; any other work type counts
            /// as int.MaxValue and sorts last within its employment type.
            /// </summary>
            private int DistanceToWork(WorkBase workBase)
            {
                var intWorkerPosition = new Pathfinding.Int3(Worker.Position);
                int distanceToWork;
                if (workBase is Work work)
                {
                    distanceToWork = (new Pathfinding.Int3(work.GetWorkPositions(Worker).First()) -
                                      intWorkerPosition).costMagnitude;
                }
                else if(workBase is AreaWork areaWork)
                {
                    distanceToWork = (new Pathfinding.Int3(areaWork.GetPosition()) - intWorkerPosition).costMagnitude;
                }
                else
                {
                    distanceToWork = int.MaxValue;
                }

                return distanceToWork;
            }

            public void Dispose()
            {
                Worker = null;
                PreviousWork = null;
                PreviousAreaWork = null;
            }
        }
    }
}
