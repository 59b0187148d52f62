/*
 * A work type that lets scientists at a structure raise the weather forecast. The constructor
 * takes its worker cap from the structure's production data, announces the workplace with an
 * AssignWorkersSignal, subscribes to the weather controller and activates the workplace. Each
 * accepted worker adds a scientist to the controller, and each removed worker takes one away.
 * Every Execute pushes progress into the controller, which sends the total back into Progress and
 * reports forecast changes through OnForecastChanged. DeleteWork drops both subscriptions before
 * the base teardown.
 */
using System;
using System.Collections.Generic;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using JetBrains.Annotations;
using Controllers.Weather;
using UnityEngine;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using ScriptableObjectScripts.UI;
using Zenject;
using Work = Gameplay.Units.Workers.Work;
using SignalBus = Zenject.SignalBus;
using AssignWorkersSignal = Gameplay.Units.Player.Workers.WorkSystem.Signals.AssignWorkersSignal;

namespace Gameplay.Weather
{
    public class ForecastWork : Work
    {
        public event Action OnForecastChanged;

        private WeatherController _weatherController;
        private WeatherConfig _weatherConfig;
        private readonly Structure _structure;
        
        public bool IsForecastFull => _weatherController.IsForecastFull;

        public int DevelopedForecast => _weatherController.DevelopedForecastEntries;

        public Structure Structure => _structure;

        #region Constructors

        public ForecastWork(Structure structure, WeatherController weatherController, SignalBus signalBus,
            WeatherConfig weatherConfig) : base(ProductionsData.GetMaxWorkers(structure), signalBus)
        {
            _weatherController = weatherController;
            _weatherConfig = weatherConfig;
            _structure = structure;

            // MaxWorkers comes from the base constructor, which has already run with the
            // structure's production limit.
            signalBus.Fire(new AssignWorkersSignal(this, MaxWorkers));

            _weatherController.OnForecastUpdated += UpdateProgress;
            _weatherController.OnCurrentForecastChanged += InvokeOnForecastChanged;

            ActivateWorkplace();
        }

        #endregion

        #region Methods

        public override void DeleteWork()
        {
            _weatherController.OnForecastUpdated -= UpdateProgress;
            _weatherController.OnCurrentForecastChanged -= InvokeOnForecastChanged;
            base.DeleteWork();
        }

        /// <summary>
        /// The controller's scientist count rises only when the base class accepts the worker.
        /// </summary>
        public override bool AddWorker(Character worker)
        {
            if (base.AddWorker(worker))
            {
                _weatherController.AddScientist();
                return true;
            }

            return false;
        }

        public override Employment EmploymentType()
        {
            return Employment.prof_scientist;
        }

        public override ResourceID GetNeedResource()
        {
            return ResourceID.None;
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker) =>
            _structure.GetWorkPositions(worker);

        public override IEnterable Enterable => _structure.Enterable;

        public override Transform GetRelatedTransform() => _structure.transform;

        public override Vector3 GetPosition() => GetRelatedTransform().position;

        /// <summary>
        /// Always reports InProgress, so this work never completes on its own; it keeps adding
        /// progress on every call.
        /// </summary>
        public override WorkStatus Execute(Character worker)
        {
            worker.AnimationController.SetWorkAnimation(EmploymentType());

            DevelopForecast(worker);

            return WorkStatus.InProgress;
        }

        /// <summary>
        /// The base removal runs first, then the controller's scientist count drops by one.
        /// </summary>
        protected override void RemoveWorker(int i)
        {
            base.RemoveWorker(i);
            _weatherController.RemoveScientist();
        }

        /// <summary>
        /// Progress added is the worker's execute delta time multiplied by the structure's
        /// efficiency. For example, 0.5 × 2 adds 1.0.
        /// </summary>
        private void DevelopForecast(Character worker) =>
            _weatherController.AddForecastProgress(
                (worker.WorkModule.DeltaTimeExecute * _structure.Draft.MeteorologistEfficiencyPerGTS));

        private void UpdateProgress(float progress) =>
            Progress = progress;

        private void InvokeOnForecastChanged() =>
            OnForecastChanged?.Invoke();

        #endregion

        #region Subclasses

        /// <summary>
        /// A Zenject factory: Create takes the Structure, and the container supplies the
        /// controller, signal bus and config.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Structure, ForecastWork>
        {
        }

        #endregion
    }
}
