/*
 * A work placed on a research structure that turns the working time of its scientists into
 * research output. On each Execute it adds law research progress to the ResearchController. If a
 * technology research is active, it also adds technology progress; if none is, it builds up
 * scientific materials progress and yields one unit each time that progress reaches 1. Handlers
 * subscribed in the constructor and removed in DeleteWork keep CurrentResearchData and Progress in
 * step with the controller's technology research. Adding or removing a worker also changes the
 * controller's scientist count.
 */
using System;
using System.Collections.Generic;
using Gameplay.Rebuilding;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using Utilities;
using Gameplay.Units.Workers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using JutsuGamesConfig.Runtime;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.Research
{
    [UsedImplicitly]
    public class ResearchWork : Work
    {
        private readonly ResearchController _researchController;
        public readonly Structure Structure;

        private ResearchConfig _researchConfig;

        public ResearchData CurrentResearchData { get; private set; }
        public float ScientificMaterialsProgress { get; private set; }

        public event Action OnResearchChanged;
        public event Action OnResearchCompleted;

        public ResearchWork(
            Structure structure,
            ResearchController researchController,
            SignalBus signalBus
        ) : base(ProductionsData.GetMaxWorkers(structure), signalBus)
        {
            _researchController = researchController;
            Structure = structure;

            // A new work starts with no partly made scientific material.
            SetScientificMaterialsProgress(0f);

            signalBus.Fire(new AssignWorkersSignal(this, MaxWorkers));

            _researchConfig = Configs.GetConfig<ResearchConfig>();

            _researchController.OnResearchStarted += StartNewResearch;
            // This event is static, so the subscription is held by the class rather than the
            // controller instance. It must be removed in DeleteWork, or the handler keeps this
            // work alive.
            ResearchController.OnResearchCompletedId += FinishCurrentResearch;
            _researchController.OnResearchCanceled += CancelCurrentResearch;
            _researchController.OnResearchUpdated += UpdateProgress;

            // The start handler only sees starts that happen after subscription, so a technology
            // research already running is picked up here with the controller's stored progress.
            CurrentResearchData = _researchController.GetCurrentResearchData(ResearchGroup.technology);
            if (CurrentResearchData != null)
            {
                StartNewResearch(ResearchGroup.technology, CurrentResearchData.Research, _researchController.GetResearchProgress(ResearchGroup.technology));
            }

            ActivateWorkplace();
        }

        /// <summary>
        /// The controller's scientist count goes up only when the base class actually accepted the
        /// worker.
        /// </summary>
        public override bool AddWorker(Character worker)
        {
            if (base.AddWorker(worker))
            {
                _researchController.AddScientist();
                return true;
            }

            return false;
        }

        public int GetWorkersNumber() => Workers.Count;

        /// <summary>
        /// The scientist count goes down after every base removal, which mirrors the increment in
        /// AddWorker.
        /// </summary>
        protected override void RemoveWorker(int i)
        {
            base.RemoveWorker(i);
            _researchController.RemoveScientist();
        }

        public override Employment EmploymentType() => Employment.prof_scientist;

        public override GameResources.ResourceID GetNeedResource() => GameResources.ResourceID.None;

        public override IEnumerable<Vector3> GetWorkPositions(Character worker) => Structure.GetWorkPositions(worker);

        public override Core.EnterableSystem.IEnterable Enterable => Structure.Enterable;
        public override Transform GetRelatedTransform() => Structure.transform;
        public override Vector3 GetPosition() => GetRelatedTransform().position;

        /// <summary>
        /// Always reports InProgress; this work never finishes on its own and runs until
        /// DeleteWork.
        /// </summary>
        public override WorkStatus Execute(Character worker)
        {
            worker.AnimationController.SetWorkAnimation(EmploymentType());
            ProduceResource(worker);
            return WorkStatus.InProgress;
        }

        /// <summary>
        /// Removes the same four handlers added in the constructor, including the static one.
        /// </summary>
        public override void DeleteWork()
        {
            _researchController.OnResearchStarted -= StartNewResearch;
            ResearchController.OnResearchCompletedId -= FinishCurrentResearch;
            _researchController.OnResearchCanceled -= CancelCurrentResearch;
            _researchController.OnResearchUpdated -= UpdateProgress;
            
            base.DeleteWork();
        }

        /// <summary>
        /// Only progress for the current technology research is applied; updates for law research
        /// or for other ids are ignored.
        /// </summary>
        private void UpdateProgress(ResearchGroup group, ResearchID researchId, float progress)
        {
            if (CurrentResearchData && CurrentResearchData.Research == researchId && group == ResearchGroup.technology)
            {
                Progress = progress;
            }
        }
        
        /// <summary>
        /// The current data is read again from the controller instead of being built from
        /// researchId, and IsDone is reset so workers can continue.
        /// </summary>
        private void StartNewResearch(ResearchGroup group, ResearchID researchId, float progress)
        {
            if (group == ResearchGroup.technology)
            {
                CurrentResearchData = _researchController.GetCurrentResearchData(ResearchGroup.technology);
                Progress = progress;
                IsDone = false;
                OnResearchChanged?.Invoke();
            }
        }

        private void CancelCurrentResearch(ResearchGroup group, ResearchID researchId)
        {
            if (group != ResearchGroup.technology)
            {
                return;
            }

            // ScientificMaterialsProgress is not reset on cancel, so material production resumes
            // from where it stopped and Progress shows it again.
            CurrentResearchData = null;
            Progress = ScientificMaterialsProgress;
            OnResearchChanged?.Invoke();
        }

        /// <summary>
        /// Fires for any completed id, including law research, but only a completed technology
        /// research clears the current research.
        /// </summary>
        private void FinishCurrentResearch(ResearchID researchId)
        {
            if (_researchController.GetResearch(researchId).Group != ResearchGroup.technology)
            {
                return;
            }

            // Raised before CurrentResearchData is cleared, so listeners can still read the
            // finished research.
            OnResearchCompleted?.Invoke();
            CurrentResearchData = null;
            Progress = 0;
            OnResearchChanged?.Invoke();
        }

        private void ProduceResource(Character worker)
        {
            // Law research progress is added on every call, whether or not a technology research
            // is active.
            _researchController.AddLawResearchProgress(worker.WorkModule.DeltaTimeExecute);

            // Scientificmaterial logic
            if (CurrentResearchData == null)
            {
                // Example: with a total production time of 60 and DeltaTimeExecute 0.5, each call
                // adds about 0.0083 and one unit is ready after 120 calls. Each working scientist
                // calls this, so two scientists halve the time.
                SetScientificMaterialsProgress(ScientificMaterialsProgress +
                                               worker.WorkModule.DeltaTimeExecute /
                                               _researchConfig.scientificMaterialsTotalProductionTime);

                Progress = ScientificMaterialsProgress;

                // Any amount above 1 is discarded, because progress is set back to 0 rather than
                // reduced by 1.
                if (Progress < 1)
                {
                    return;
                }

                _researchController.AddScientificMaterials(1);
                Progress = 0;
                SetScientificMaterialsProgress(0);
            }
            // Research logic
            else
            {
                _researchController.AddTechnologyResearchProgress(worker.WorkModule.DeltaTimeExecute);
            }
        }

        public void SetScientificMaterialsProgress(float value) => ScientificMaterialsProgress = value;

        /// <summary>
        /// A Zenject factory that takes the Structure as a runtime argument. The controller and
        /// signal bus come from the container.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Structure, ResearchWork>
        {
        }
    }
}
