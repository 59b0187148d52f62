/*
 * Groups several map works into one area job whose workers, worker cap, profit, progress and
 * position are all derived from its sub-works. Initialize subscribes to each work's events, then
 * computes the position and profit, snapshots the starting profit and asks for workers through a
 * signal. AddWorker routes each character to the nearest sub-work with a free slot; the work
 * events and the worker's WorkModule events then keep this area's worker list, MaxWorkers,
 * Progress and centre in step. Sub-works leave as they finish, and once progress reaches 1 the
 * area clears all its workers and remaining works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using ScriptableObjectScripts.UI;
using Serialization.Data.Work;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Object = UnityEngine.Object;

namespace Gameplay.Units.Workers
{
    /// <summary>
    /// Area-level job that holds no work slots of its own; MaxWorkers is the sum of its sub-works'
    /// MaxWorkers.
    /// </summary>
    [UsedImplicitly]
    public class AreaWork : WorkBase, INotificationSource
    {
        /// <summary>
        /// Sum of the current sub-works' profits per resource, rebuilt from scratch by
        /// UpdateProfit.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _profit = new();
        private AreaWorkIcon _areaWorkIcon;
        private Vector3 _centerPosition;
        private int _completedWorks;
        /// <summary>
        /// Profit snapshot taken once in Initialize, or the dictionary supplied by Load.
        /// </summary>
        private Dictionary<ResourceID, float> _startingProfit = new();
        /// <summary>
        /// Sub-works still in progress; finished or removed ones are dropped and counted in
        /// _completedWorks.
        /// </summary>
        private readonly List<Work> _works = new();

        /// <summary>
        /// Starts with 0 max workers, and each AddWork raises MaxWorkers by that work's cap.
        /// </summary>
        public AreaWork(SignalBus signalBus) : base(0, signalBus)
        {
        }

        public AreaWorkType AreaWorkType {get; private set;}
        public override Employment EmploymentType()
        {
            return Employment.prof_scavenger;
        }

        public IReadOnlyDictionary<ResourceID, float> Profit => _profit;
        public IDictionary<ResourceID, float> StartingProfit => _startingProfit;
        public IReadOnlyList<Work> Works => _works;

        public event Action<AreaWork> OnProfitChanged;
        public IReadOnlyList<Character> LivingCitizens => null;
        public WorkBase CurrentWork => this;

        public AreaWorkIcon AreaWorkIcon => _areaWorkIcon;
        public event Action OnPositionUpdate;

        public int CompletedWorks => _completedWorks;

        public void ShowNotification(NotificationType notificationType, ResourceID resourceID)
        {
            if (_areaWorkIcon != null)
                _areaWorkIcon.ShowNotification(notificationType, resourceID);
        }

        public bool Contains(Work work)
        {
            return _works.Contains(work);
        }

        public void AddAreaWorkType(AreaWorkType areaWorkType)
        {
            AreaWorkType = areaWorkType;
        }

        /// <summary>
        /// Works must be added before the icon, position and profit are computed, because all three
        /// read _works.
        /// </summary>
        public void Initialize(List<Work> works, int maxAutoAssignWorkers, AreaWorkIcon areaWorkIcon)
        {
            foreach (Work w in works)
            {
                AddWork(w);
            }
            _areaWorkIcon = areaWorkIcon;
            ActivateWorkplace();
            UpdatePosition();
            UpdateProfit();

            // Copies the freshly summed profit key by key, so later profit changes leave
            // _startingProfit as it was.
            foreach (var profitValue in _profit)
            {
                _startingProfit.Add(profitValue.Key, profitValue.Value);
            }
            // Requests at most maxAutoAssignWorkers workers, never more than the area can hold;
            // with MaxWorkers 5 and a limit of 3, 3 are requested.
            _signalBus.Fire(new AssignWorkersSignal(this, Mathf.Clamp(MaxWorkers, 0, maxAutoAssignWorkers)));
        }

        public void Load(AreaWorkSerializedInfo serializedInfo)
        {
            _completedWorks = serializedInfo.CompletedWorks;
            // Replaces the starting profit with the serialized dictionary itself rather than
            // copying its entries into the existing one.
            _startingProfit = serializedInfo.AllResources;
        }

        /// <summary>
        /// Subscribes to the work's events so the area's cap, workers, progress and profit follow
        /// it; RemoveWork detaches the same handlers.
        /// </summary>
        private void AddWork(Work work)
        {
            if (_works.Contains(work))
                LogPrinter.PrintLogError("Area work, already contains given work");

            MaxWorkers += work.MaxWorkers;

            work.OnDone += OnWorkDone;
            work.OnMaxWorkerChange += OnMaxWorkersChange;
            work.OnWorkerAdded += OnWorkerAddedToWork;
            work.OnProgressUpdated += UpdateProgress;
            work.OnProfitChanged += WorkProfitChange;
            // A gatherable object is marked as belonging to this area and selected, and finishing
            // the gather moves the area's centre.
            if (work is GatherResourcesWork gatherResourcesWork)
            {
                if (gatherResourcesWork.GatherableObject)
                {
                    gatherResourcesWork.GatherableObject.AreaWork = this;
                    gatherResourcesWork.GatherableObject.Select();

                }
                gatherResourcesWork.OnGatheringDone += OnGatheringDone;
            }

            _works.Add(work);
        }

        public void TryRemoveWork(Work work)
        {
            if(_works.Contains(work))
                RemoveWork(work);
        }
        /// <summary>
        /// Every removal counts as a completed work, even one removed before it is done, and so
        /// raises the progress UpdateProgress reports.
        /// </summary>
        private void RemoveWork(Work work)
        {
            if (work.MaxWorkers > 0)
                MaxWorkers -= work.MaxWorkers;

            work.OnDone -= OnWorkDone;
            work.OnMaxWorkerChange -= OnMaxWorkersChange;
            work.OnWorkerAdded -= OnWorkerAddedToWork;
            work.OnProgressUpdated -= UpdateProgress;
            work.OnProfitChanged -= WorkProfitChange;

            _works.Remove(work);
            _completedWorks++;

            // Gather works return early without recomputing the centre; their centre updates come
            // from OnGatheringDone instead.
            if (work is GatherResourcesWork gatherResourcesWork)
            {
                gatherResourcesWork.AllowCollectingResourcesByGroups();
                gatherResourcesWork.OnGatheringDone -= OnGatheringDone;

                var gatherableObject = gatherResourcesWork.GatherableObject;
                if (!gatherableObject)
                    return;

                // A work removed unfinished hands its object back unselected, while a finished one
                // disposes the object.
                if (!work.IsDone)
                {
                    gatherableObject.AreaWork = null;
                    gatherableObject.Deselect();
                }
                else
                    gatherableObject.Dispose();
                return;
            }

            UpdatePosition();
        }

        private void OnGatheringDone()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            ComputeCenterWorkPosition();
            OnPositionUpdate?.Invoke();
        }

        /// <summary>
        /// AssignWork puts the worker into the nearest sub-work with a free slot. The WorkModule
        /// handlers are attached only after that, so the OnWorkAssigned raised by that first
        /// assignment does not reach OnWorkAssigned here.
        /// </summary>
        public override bool AddWorker(Character worker)
        {
            if (AssignWork(worker))
            {
                worker.WorkModule.OnWorkAssigned += OnWorkAssigned;
                worker.WorkModule.OnWorkerUnassigned += OnWorkerUnassigned;

                if (worker.WorkModule.HasAreaWork)
                {
                    Debug.LogError("Worker was in different area work");
                    worker.WorkModule.GetAreaWork().RemoveWorker(worker);
                }

                worker.WorkModule.SetAreaWork(this);
                    
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Only gatherable objects can be listed; anything else returns false.
        /// </summary>
        public bool IsOnObjectsList(IAreaWorkable work)
        {
            var gatherableObject = work as GatherableObject;
            if (gatherableObject == null)
                return false;

            return _works.Any(w => w is GatherResourcesWork g && g.GatherableObject == gatherableObject);
        }

        /// <summary>
        /// Handlers are detached before UnassignWork runs, so the OnWorkerUnassigned it raises does
        /// not re-enter OnWorkerUnassigned and reassign the worker.
        /// </summary>
        protected override void RemoveWorker(int i)
        {
            Character worker = Workers[i];
            worker.WorkModule.OnWorkAssigned -= OnWorkAssigned;
            worker.WorkModule.OnWorkerUnassigned -= OnWorkerUnassigned;
            base.RemoveWorker(i);
            worker.WorkModule.UnassignWork();
            worker.WorkModule.SetAreaWork(null);
        }

        public override ResourceID GetNeedResource()
        {
            return ResourceID.None;
        }

        /// <summary>
        /// Removes the worker whose squared distance to its work position is largest.
        /// </summary>
        public override void RemoveWorker()
        {
            if (Workers.Count <= 0) return;

            var worker = Workers.OrderByDescending(w => w.WorkModule.SqrDistanceToWork).FirstOrDefault();

            RemoveWorker(worker);
        }
        
        /// <summary>
        /// Keeps the worker only while its current work belongs to this area; a move to any outside
        /// work removes it from the area.
        /// </summary>
        private void OnWorkAssigned(Character worker)
        {
            if (worker.WorkModule.CurrentWork is not null && 
                _works.Contains(worker.WorkModule.CurrentWork)) return;
            
            Debug.LogError("Worker assigned to the work outside areaWork");
            RemoveWorker(worker);
        }

        /// <summary>
        /// A worker freed from one sub-work is moved to the nearest other free slot unless it is
        /// dead or no slot is left.
        /// </summary>
        private void OnWorkerUnassigned(Character worker)
        {
            if (!worker.Health.IsDead() && AssignWork(worker)) return;

            RemoveWorker(worker);
        }

        private void OnWorkerAddedToWork(Character worker)
        {
            base.AddWorker(worker);
        }

        /// <summary>
        /// Applies only the change in the sub-work's cap; a work going from 2 to 4 workers raises
        /// the area's MaxWorkers by 2.
        /// </summary>
        private void OnMaxWorkersChange(int oldMax, WorkBase workBase)
        {
            int diff = workBase.MaxWorkers - oldMax;

           MaxWorkers += diff;
        }

        private void OnWorkDone(WorkBase workBase)
        {
            if (workBase is not Work work) return;

            RemoveWork(work);
        }

        /// <summary>
        /// Reaching the done state removes all workers and all remaining works.
        /// </summary>
        protected override void SetDoneState(bool value)
        {
            base.SetDoneState(value);
            
            if (value)
                Clear();
        }

        public override Vector3 GetPosition()
        {
            return _centerPosition;
        }

        public bool IsStockroom()
        {
            return false;
        }

        /// <summary>
        /// Averages all sub-work positions, then snaps the centre to the unfinished work nearest
        /// that average. Works at (0,0,0), (4,0,0) and (10,0,0) average to (4.67,0,0), so (4,0,0)
        /// is chosen; if every gather work is finished, the average itself is kept.
        /// </summary>
        private void ComputeCenterWorkPosition()
        {
            Vector3 center = Vector3.zero;
            float wichWorkIsCloserSqrDist;

            for (int i = 0; i < _works.Count; i++)
            {
                Work t = _works[i];
                center += t.GetPosition();
            }

            center = new Vector3(center.x / _works.Count, center.y / _works.Count, center.z / _works.Count);
            wichWorkIsCloserSqrDist = float.MaxValue; // Some big value

            _centerPosition = center;
            foreach (Work work in _works)
            {   
                
                if (work is GatherResourcesWork {IsGatheringDone: true})
                    continue;
                
                Vector3 position = work.GetPosition();
                float morphedSqrDist = Vector3.SqrMagnitude(position - center);

                if (morphedSqrDist >= wichWorkIsCloserSqrDist) 
                    continue;
                
                wichWorkIsCloserSqrDist = morphedSqrDist;
                _centerPosition = position;

            }
        }

        /// <summary>
        /// Each completed work counts as progress 1. With 2 completed and remaining works at 0.5
        /// and 0, progress is (2 + 0.5 + 0) / 4 = 0.625.
        /// </summary>
        private void UpdateProgress(float obj)
        {
            float progress = _completedWorks;

            for (int i = 0; i < _works.Count; i++)
            {
                Work work = _works[i];
                progress += work.Progress;
            }

            Progress = progress / (_completedWorks + _works.Count);

            if (Progress >= 1)
                SetDoneState(true);
        }

        private bool AssignWork(Character worker)
        {
            Work work = GetWorkWithWorkerSlot(worker);

            return work != null && work.AddWorker(worker);
        }

        [CanBeNull]
        private Work GetWorkWithWorkerSlot(Character worker)
        {
            Work closestWork = null;
            float minDist = float.MaxValue;

            foreach (Work work in _works)
            {
                float dist = Vector3.SqrMagnitude(worker.Position - work.GetPosition());

                if (work.Workers.Count != work.MaxWorkers && dist < minDist)
                {
                    minDist = dist;
                    closestWork = work;
                }
            }

            return closestWork;
        }

        private void WorkProfitChange(Work work)
        {
            UpdateProfit();
            OnProfitChanged?.Invoke(this);
        }

        /// <summary>
        /// Works returning null profit are skipped, and amounts for the same resource across works
        /// are summed.
        /// </summary>
        private void UpdateProfit()
        {
            _profit.Clear();
            for (var i = 0; i < _works.Count; i++)
            {
                var profit = _works[i].GetProfit();
                if (profit == null) continue;
                foreach (var work in profit)
                    _profit.SafeAddOrIncrease(work.Key, work.Value);
            }
        }

        public override void DeleteWork()
        {
            Clear();
            base.DeleteWork();
        }

        /// <summary>
        /// The position listeners are dropped first, so the removals that follow raise no position
        /// updates.
        /// </summary>
        private void Clear()
        {
            OnPositionUpdate = null;
            RemoveAllWorkers();
            RemoveAllWorks();
        }

        /// <summary>
        /// Iterates backwards because RemoveWork removes each work from _works during the loop.
        /// </summary>
        private void RemoveAllWorks()
        {
            for (int i = _works.Count - 1; i >= 0; i--)
            {
                Work work = _works[i];
                RemoveWork(work);
            }
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<AreaWork>
        {
        }
    }
}
