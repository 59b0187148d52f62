/*
 * Base for single work sites, adding to WorkBase the link to each worker's WorkModule, a
 * per-resource profit table, work-hour and enemy checks, and abstract hooks for execution and
 * standing positions. Workers join through AddWorker, which checks area membership before the
 * WorkModule takes the assignment. AddProfit and RemoveProfit change the table and raise
 * OnProfitChanged, which an enclosing AreaWork uses to recompute its total.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Workers
{
    public abstract class Work : WorkBase, IWork
    {
        /// <summary>
        /// Work hours run from sunrise plus this offset to sunset minus WorkEndHourBeforeSunset;
        /// with sunrise 6 and sunset 20 that is hours 6 to 19.
        /// </summary>
        private const float WorkStartHourAfterSunrise = 0;
        public const float WorkEndHourBeforeSunset = 1;
        protected readonly Dictionary<ResourceID, float> Profit = new();
        [Inject] protected Controllers.Weather.WeatherController WeatherController;
        public virtual bool IgnoreCooldown => false;

        public abstract IEnterable Enterable { get; }

        public event Action<Work> OnProfitChanged;

        protected Work(int maxWorkers, SignalBus signalBus) : base(maxWorkers, signalBus) { }
        
        /// <summary>
        /// The area check runs before the slot is taken, and the WorkModule is told only after
        /// WorkBase accepts the worker.
        /// </summary>
        public override bool AddWorker(Character worker)
        {
            if (!worker.WorkModule.CanBeAssignedToWork(this))
                return false;

            if (!base.AddWorker(worker)) 
                return false;

            worker.WorkModule.AssignWork(this);

            return true;
        }

        /// <summary>
        /// The worker is read before base removal shifts the list; UnassignWork then finds
        /// CurrentWork already cleared when called from WorkModule.UnassignWork, so it stops there.
        /// </summary>
        protected override void RemoveWorker(int i)
        {
            Character worker = Workers[i];
            base.RemoveWorker(i);
            worker.WorkModule.UnassignWork();
        }

        public abstract WorkStatus Execute(Character worker);

        public virtual bool NeedResource(ResourceID resourceID)
        {
            return false;
        }

        public virtual bool HasProfit(ResourceID resourceID)
        {
            return Profit.ContainsKey(resourceID) && Profit[resourceID] > 0;
        }

        public void AddProfit(ResourceID resourceID, float amount)
        {
            Profit.SafeAddOrIncrease(resourceID, amount);
            OnProfitChanged?.Invoke(this);
        }

        /// <summary>
        /// Subtracts from an existing entry only, dropping it when it falls to 0 or below; removing
        /// 5 from 3 deletes the key.
        /// </summary>
        protected void RemoveProfit(ResourceID resourceID, float amount)
        {
            if (!Profit.ContainsKey(resourceID))
                return;
            Profit[resourceID] -= amount;
            if (Profit[resourceID] <= 0)
                Profit.Remove(resourceID);
            OnProfitChanged?.Invoke(this);
        }

        public void ClearProfit()
        {
            Profit.Clear();
        }

        public virtual bool IsWorkHour()
        {
            return TimeController.IsHourBetween(
                TimeController.SunriseHour + WorkStartHourAfterSunrise, 
                TimeController.SunsetHour - WorkEndHourBeforeSunset);
        }

        /// <summary>
        /// Execution is blocked while player enemies are inside a fightable enterable.
        /// </summary>
        public virtual bool CanExecute()
        {
            if (Enterable is IFightable fightable && fightable.ArePlayerEnemiesInside())
            {
                return false;
            }
            return true;
        }

        [CanBeNull]
        public virtual IReadOnlyDictionary<ResourceID, float> GetProfit()
        {
            return Profit;
        }

        protected void RefreshWorkPositions()
        {
            foreach (Character worker in Workers)
            {
                worker.WorkModule.WorkPositionHandler.SetWorkPositions(this);
            }
        }

        public abstract IEnumerable<Vector3> GetWorkPositions(Character worker);
        public abstract Transform GetRelatedTransform();
        public abstract override Vector3 GetPosition();
    }
}
