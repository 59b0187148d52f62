/*
 * An abstract base for a piece of work that characters are assigned to. It keeps the assigned
 * workers within MaxWorkers and tracks which of them are near the work through each worker's
 * OnNearWork and OnFarFromWork events. It also stores progress and its last change, and raises an
 * event for each of these changes. When the work is marked done or the limit shrinks, displaced
 * workers that have no area work are sent a FindWorkSignal over the SignalBus. Subclasses supply
 * the employment type, needed resource and position, and may override the add, remove, counting
 * and update steps.
 */
using System;
using System.Collections.Generic;
using Controllers;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Gameplay.Units.Workers.WorkSystem.Signals;
using Sirenix.OdinInspector;
using Zenject;

namespace Gameplay.Units.Player.Workers.WorkSystem
{
    public abstract class WorkBase : IUpdatable
    { 
		/// <summary>
		/// Carries WorkCreatedSignal on activation and FindWorkSignal for workers that lose this
		/// work.
		/// </summary>
		protected readonly SignalBus _signalBus;
		
		/// <summary>
		/// Kept in assignment order. Index 0 is the oldest worker and is the one removed first by
		/// RemoveWorker() and when the limit shrinks.
		/// </summary>
		protected readonly List<Gameplay.Units.Characters.Character> _workers;

		private int _maxWorkers;

		private float _progress;
		
        public bool IsPaused { get; private set; }

        /// <summary>
        /// A static event, so subscribers hear activations from every WorkBase instance, and their
        /// subscriptions are not tied to any one work.
        /// </summary>
        public static event Action<Employment, WorkBase> OnWorkplaceActivate;
        public event Action<int, WorkBase> OnMaxWorkerChange;
		public event Action<WorkBase> OnDone;

		public event Action<WorkBase> OnDeleted;

		public event Action<Gameplay.Units.Characters.Character> OnWorkerAdded;

		public event Action<Gameplay.Units.Characters.Character> OnWorkerRemoved;
		
		public event Action<float> OnProgressUpdated;

		public event Action<WorkBase, int> OnWorkersExecutingWorkChange;

		/// <summary>
		/// Carries WorkersWorking, the count of workers near the work, not the number assigned.
		/// </summary>
		public event Action<WorkBase, int> OnWorkersCountChange;

		public IReadOnlyList<Gameplay.Units.Characters.Character> Workers => _workers;

		public int WorkersWorking => _workersWorking.Count;
		
		/// <summary>
		/// Workers held when the work got done; each of them is asked for new work afterwards.
		/// </summary>
		private readonly List<Gameplay.Units.Characters.Character> _previousWorkers = new();
		/// <summary>
		/// A parallel list to _previousWorkers: entry i is the area work that worker i had when the
		/// work got done.
		/// </summary>
		private readonly List<Gameplay.Units.Workers.AreaWork> _previousAreaWorks = new();

		/// <summary>
		/// Workers that are in the range of the work
		/// </summary>
		protected readonly HashSet<Gameplay.Units.Characters.Character> _workersWorking = new();

		public bool IsDone
		{
			get => _isDone;
			// The setter goes through SetDoneState so subclasses can hook the change.
			protected set => SetDoneState(value);
		}

		public float NearDistance { get; protected set; }
		
		/// <summary>
		/// maxWorkers must not be negative here, because the List capacity constructor throws on a
		/// negative value before SetMaxWorkers can clamp it.
		/// </summary>
		protected WorkBase(int maxWorkers, SignalBus signalBus)
		{
			_signalBus = signalBus;
			
			_workers = new List<Gameplay.Units.Characters.Character>(maxWorkers);
			// Set through the property so the same clamping and event logic runs. The list is
			// still empty, so no worker is removed.
			MaxWorkers = maxWorkers;
			NearDistance = 5f;
		}

		public abstract Employment EmploymentType();

		public abstract Gameplay.GameResources.ResourceID GetNeedResource();

		/// <summary>
		/// WorkCreatedSignal is fired only while the work is not paused, but OnWorkplaceActivate
		/// fires either way.
		/// </summary>
		public void ActivateWorkplace()
		{
			if (!IsPaused)
			{
				_signalBus.Fire(new WorkCreatedSignal { Work = this });
			}

			OnWorkplaceActivate?.Invoke(EmploymentType(), this);
		}
		
		public int MaxWorkers
		{
			get => _maxWorkers;
			set => SetMaxWorkers(value);
		}

		public float Progress
		{
			get => _progress;
			protected set => SetProgress(value);
		}

		public float ProgressDelta { get; private set; }

		public abstract UnityEngine.Vector3 GetPosition();

		private bool _isDone;

		private float _previousProgress;

		/// <summary>
		/// Progress is absolute and ProgressDelta is the change from the previous call. For
		/// example, 0.40 then 0.55 gives a delta of 0.15, and setting the same value twice gives 0.
		/// </summary>
		public void SetProgress(float progress)
		{
			_previousProgress = _progress;
			_progress = progress;
			ProgressDelta = _progress - _previousProgress;
			
			OnProgressUpdated?.Invoke(_progress);
		}

		protected virtual void SetDoneState(bool value)
		{
			//_isDone is this the only point of changing it so value is only new assigned here. If any changes appear here, be aware!
			_isDone = value;
			
			// Setting false only clears the flag: no event is raised and no worker is released.
			if(value == false) return;

			// Snapshots the workers and their area works before OnDone runs, so the loop below
			// uses them as they were even if handlers change _workers.
			foreach (var worker in _workers)
			{
				_previousWorkers.Add(worker);
				_previousAreaWorks.Add(worker.WorkModule.GetAreaWork());
			}
			
			OnDone?.Invoke(this);

			// Each worker is paired with the area work captured for it. AskForNewWork then decides
			// from the worker's state after OnDone whether to send a signal.
			for (int i = 0; i < _previousWorkers.Count; i++)
			{
				var previousWorker = _previousWorkers[i];

				AskForNewWork(previousWorker, _previousAreaWorks[i]);
			}

			// Cleared so a later done transition does not resend signals for these workers.
			_previousWorkers.Clear();
			_previousAreaWorks.Clear();
		}

		private void SetMaxWorkers(int maxWorkers)
		{
			// Negative limits are clamped to zero and logged, not rejected.
			if (maxWorkers < 0)
			{
				maxWorkers = 0;
				Debug.LogError("Setting max workers, to value below zero");
			}

			var previousMaxWorkers = _maxWorkers;
			
			_maxWorkers = maxWorkers;
			// Excess workers are dropped before OnMaxWorkerChange fires, so subscribers already
			// see the trimmed list.
			RemoveWorkersAboveLimit();
			
			InvokeOnMaxWorkersChange(previousMaxWorkers);
		}

		private void RemoveWorkersAboveLimit()
		{
			// For example, 5 workers and a new limit of 3 gives 2 passes, each taking index 0, so
			// the two oldest leave. A raised limit gives zero or less, and the loop is skipped.
			var workersToRemove = _workers.Count - _maxWorkers;
			for (var i = 0; i < workersToRemove; i++)
			{
				//Remove first worker in the list
				if (_workers.Count > 0)
				{
					var worker = _workers[0];
					// The area work is read before removal so the FindWorkSignal carries the
					// assignment the worker had at that moment.
					var areaWork = worker.WorkModule.GetAreaWork();
					RemoveWorker(0);
					AskForNewWork(worker, areaWork);
				}
			}
		}

		protected void InvokeOnMaxWorkersChange(int previousMaxWorkers)
		{
			// Fires only on an actual change and passes the old value; listeners read the new one
			// from the work.
			if (previousMaxWorkers != _maxWorkers)
			{
				OnMaxWorkerChange?.Invoke(previousMaxWorkers, this);
			}
		}
		
		/// <summary>
		/// Adds worker to the work
		/// </summary>
		/// <param name="worker"></param>
		/// <returns><i>true</i> if worker is added to the work <br/>
		/// <i>false</i> if worker is not added to the work</returns>
		public virtual bool AddWorker(Gameplay.Units.Characters.Character worker)
		{
			// A duplicate or a full work is rejected with false, and no event is raised.
			if (_workers.Contains(worker))
				return false;
			
			if (_workers.Count >= MaxWorkers)
				return false;
			
			_workers.Add(worker);
			OnWorkerAdded?.Invoke(worker);
			OnWorkersCountChange?.Invoke(this, WorkersWorking);

			// These subscriptions feed _workersWorking; RemoveWorker(int) detaches them again.
			worker.WorkModule.OnNearWork += IncreasesWorkerWorking;
			worker.WorkModule.OnFarFromWork += DecreasesWorkerWorking;
			return true;
		}

		public virtual void RemoveWorker()
		{
			if(_workers.Count > 0)
				RemoveWorker(0);
		}

		public void RemoveAllWorkers()
		{
			// Walks backwards so RemoveAt does not shift the indices still to be visited.
			for (var i = _workers.Count - 1; i >= 0; i--)
			{
				RemoveWorker(i);
			}
		}

		public void RemoveWorker(Gameplay.Units.Characters.Character worker)
		{
			var workerIndex = _workers.IndexOf(worker);
			
			// A character that is not assigned here is ignored.
			if(workerIndex >= 0)
				RemoveWorker(workerIndex);
		}

		/// <summary>
		/// Work worker off
		/// </summary>
		/// <param name="worker">Worker to work off</param>
		/// <param name="previousAreaWork"></param>
		private void AskForNewWork(Gameplay.Units.Characters.Character worker, Gameplay.Units.Workers.AreaWork previousAreaWork)
		{
			// Only workers left without area work get a signal. It carries this work and the
			// previous area work for the handler to use.
			if(worker.WorkModule.HasAreaWork == false)
				_signalBus.Fire(new FindWorkSignal(worker, this,previousAreaWork));
		}
		
		/// <summary>
		/// Unlike the limit path, this removal does not itself send a FindWorkSignal.
		/// </summary>
		protected virtual void RemoveWorker(int i)
		{
			var worker = _workers[i];
			
			_workers.RemoveAt(i);
			
			OnWorkerRemoved?.Invoke(worker);
			// This is raised before DecreasesWorkerWorking below, so the count it carries still
			// includes this worker if it was near the work.
			OnWorkersCountChange?.Invoke(this, WorkersWorking);
			
			worker.WorkModule.OnNearWork -= IncreasesWorkerWorking;
			worker.WorkModule.OnFarFromWork -= DecreasesWorkerWorking;
			
			worker.AnimationController.StopWorkAnimation();
			
			// Drops the worker from the near-work set. OnWorkersExecutingWorkChange fires only if
			// the worker was in it.
			DecreasesWorkerWorking(worker);
		}

		protected virtual void IncreasesWorkerWorking(Gameplay.Units.Characters.Character worker)
		{
			// HashSet.Add returns false for a worker already present, so repeated near events
			// raise no duplicate change.
			var added = _workersWorking.Add(worker);
			
			if (added == true)
				OnWorkersExecutingWorkChange?.Invoke(this, WorkersWorking);
		}

		protected virtual void DecreasesWorkerWorking(Gameplay.Units.Characters.Character worker)
		{
			var removed = _workersWorking.Remove(worker);

			if (removed == true)
				OnWorkersExecutingWorkChange?.Invoke(this, WorkersWorking);
		}

		/// <summary>
		/// All workers are removed before OnDeleted, so handlers see an empty work.
		/// </summary>
		public virtual void DeleteWork()
		{
			RemoveAllWorkers();
			
			OnDeleted?.Invoke(this);
		}

		/// <summary>
		/// True only when nobody is assigned, whatever MaxWorkers is.
		/// </summary>
		public bool GetNeedWorkers() => Workers.Count == 0;
		
		/// <summary>
		/// Returns if all workers have path to work
		/// </summary>
		/// <returns>return true if all workers have path to work<br/>
		/// return false if any worker's path failed and the work is not reachable</returns>
		public bool AllWorkersHavePath()
		{
			// A worker counts against reachability only if its last path failed and the position
			// handler also reports no path to the work. An empty work returns true.
			foreach (var worker in _workers)
			{
				if (worker.Movement.PathFailed)
				{
					if (!worker.WorkModule.WorkPositionHandler.IsPathToWorkAvailable())
					{
						return false;
					}
				}
			}
			return true;
		}

		public virtual void SetPauseState(bool isPaused)
		{
			// Only stores the flag; ActivateWorkplace reads it to decide whether to announce the
			// work.
			IsPaused = isPaused;
		}

		/// <summary>
		/// Does nothing by default; subclasses add per-frame logic here.
		/// </summary>
		public virtual void CustomUpdate()
		{
		
		}
	}
}
