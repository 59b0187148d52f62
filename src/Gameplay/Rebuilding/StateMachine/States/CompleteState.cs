/*
 * Active state of a finished structure. Entry shows the completed icon, creates production and
 * defence work for whichever modules the draft declares, and reports the build to shared data.
 * Exit deletes those works, and on a move to Empty it also ends the controller subscriptions that
 * ConstructingState keeps open on completion.
 */
using Gameplay.Core.EnterableSystem;
using Gameplay.Rebuilding.Towers;
using Gameplay.Production;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class CompleteState : StructureState
    {
        private readonly Structure _structure;
        private readonly ProductionWork.Factory _productionWorkFactory;
        protected readonly SignalBus _signalBus;
        private readonly DefenseWork.Factory _defenceWorkFactory;
        public override StructureStateType StateType => StructureStateType.Completed;

        /// <summary>
        /// Subclasses can set this to false to skip the info panel refresh at the end of Enter.
        /// </summary>
        protected bool _refreshInfoPanel = true;

        public CompleteState(Structure structure, ProductionWork.Factory productionWorkFactory,
            DefenseWork.Factory defenceWorkFactory, SignalBus signalBus)
        {
            _structure = structure;
            _productionWorkFactory = productionWorkFactory;
            _defenceWorkFactory = defenceWorkFactory;
            _signalBus = signalBus;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            SetIcon();
            // A structure with both modules gets both works, but only the production work is
            // assigned to CurrentWork.
            if (_structure.Draft.HasProductionModule)
            {
                CreateProduction();
            }

            if (_structure.Draft.HasDefenceModule)
            {
                CreateDefenceWork();
            }
            StateMachineSharedData.HandleStructureBuild();
            if(_refreshInfoPanel)
                _structure.RefreshInfoPanelIfShowing();
        }

        public override void Exit(StructureStateType nextState)
        {
            if (_structure.Draft.HasProductionModule)
            {
                RemoveProduction();
            }

            if (_structure.Draft.HasDefenceModule)
            {
                RemoveDefense();
            }

            // Only a move to Empty unsubscribes; any other next state keeps the controller
            // subscriptions.
            if (nextState == StructureStateType.Empty)
            {
                StateMachineSharedData.UnsubscribeFromControllers();
            }
        }

        private void SetIcon()
        {
            if (_structure.StructureIcon == null)
                return;

            _structure.StructureIcon.SetIcon(_structure.Draft.PoiSprite);
            _structure.StructureIcon.OnStructureCompleted();
        }

        private void CreateProduction()
        {
            _structure.ProductionWork = _productionWorkFactory.Create(_structure);
            _structure.CurrentWork = _structure.ProductionWork;
        }

        private void CreateDefenceWork()
        {
            // Defence work needs the structure to be both IDefensible and IEnterable. If either
            // cast fails, nothing is configured and no workers are requested.
            if (_structure is not IDefensible structure) return;
            if (_structure is not IEnterable enterable) return;

            var defenceData = _structure.Draft.DefenceData;
            structure.DefenceModule.SetupAdditionalRatioCooldown(defenceData.AdditionalRatioCooldown);
            structure.DefenceModule.SetDefaultWeapon(defenceData.DefaultWeapon);
            structure.DefenceModule.SetupWeapon(defenceData.StartSelectWeapon);

            var defenseWork = _defenceWorkFactory.Create(structure, enterable, defenceData);
            // The work is stored on the structure before the signal is fired, because the signal
            // reads it back through structure.DefenseWork.
            structure.SetDefenseWork(defenseWork);
            // Unlike the construction and deconstruction requests, this worker count is not
            // clamped to maxAutoAssignWorkers.
            _signalBus.Fire(new AssignWorkersSignal(structure.DefenseWork, structure.CountMaxDefenceWorkersFromDraft()));
            structure.DefenseWork.ActivateWorkplace();
            structure.DefenceModule.AllowFire();
        }

        private void RemoveProduction()
        {
            // CurrentWork is cleared before the work is deleted. The null-conditional call
            // tolerates a production work that was never created.
            _structure.CurrentWork = null;
            _structure.ProductionWork?.DeleteWork();
        }

        private void RemoveDefense()
        {
            if (_structure is not IDefensible defensible) return;

            _structure.CurrentWork = null;
            defensible.DefenseWork?.DeleteWork();
        }
    }
}
