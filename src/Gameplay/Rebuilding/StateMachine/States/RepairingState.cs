/*
 * State in which a structure is being repaired. Enter creates and activates a repair work, asks
 * for workers and listens for that work to finish or be deleted. When either happens,
 * HandleRepairEnd removes the listeners and the work, then moves to Ruined if HP is below 0.5 or
 * to Completed otherwise. Exit deletes any repair work that is still current when the state is
 * left early.
 */
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using ScriptableObjectScripts;
using UnityEngine;
using Zenject;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Controllers;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class RepairingState : StructureState
    {
        private readonly StockroomsController _stockroomsController;
        private readonly Structure _structure;
        private readonly EconomyConfig _economyConfig;
        private readonly SignalBus _signalBus;

        public override StructureStateType StateType => StructureStateType.Repairing;

        public RepairingState(Structure structure,
            StockroomsController stockroomsController, EconomyConfig economyConfig,
            SignalBus signalBus)
        {
            _structure = structure;
            _stockroomsController = stockroomsController;
            _economyConfig = economyConfig;
            _signalBus = signalBus;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            SetIcon();
            InitRepairWork(previousState);
            _structure.RefreshInfoPanelIfShowing();
        }

        public override void Exit(StructureStateType nextState)
        {
            // HandleRepairEnd clears CurrentWork before it changes state, so this branch is
            // skipped when the repair ended by itself.
            if (_structure.CurrentWork is RepairStructureWork repairWork)
            {
                // Unsubscribe first so the deletion cannot start a second state change.
                Clear();
                repairWork.DeleteWork();
                _structure.DeleteRepairWork(repairWork);
            }
        }

        private void SetIcon()
        {
            if (_structure.StructureIcon)
            {
                _structure.StructureIcon.OnStructureRepair();
            }
        }

        private void InitRepairWork(StructureStateType previousState)
        {
            // A repair that starts from Ruined does not require resources; every other previous
            // state does.
            var IfNeedResourceRepair = previousState != StructureStateType.Ruined;
            _structure.InitializeRepairWork(_stockroomsController, IfNeedResourceRepair);
            _structure.RepairWork.ActivateWorkplace();
            var maxWorkers = _economyConfig.maxAutoAssignWorkers;
            // The request is the draft's maximum repair workers clamped to the config limit. For
            // example, 7 with a limit of 5 asks for 5, and a negative count asks for 0.
            _signalBus.Fire(new AssignWorkersSignal(_structure.RepairWork,
                Mathf.Clamp(_structure.CountMaxRepairWorkersFromDraft(), 0, maxWorkers)));
            // Completion and deletion share one handler, so a cancelled repair still leaves this
            // state.
            _structure.RepairWork.OnDone += HandleRepairEnd;
            _structure.RepairWork.OnDeleted += HandleRepairEnd;
        }

        private void HandleRepairEnd(WorkBase work)
        {
            Clear();
            _structure.DeleteRepairWork(work);

            // The 0.5 threshold decides the outcome: a repair cut short near zero HP returns to
            // Ruined.
            if (_structure.Health.Hp < 0.5f)
            {
                _structure.StateMachine.ChangeTo(StructureStateType.Ruined);
            }
            else
            {
                _structure.StateMachine.ChangeTo(StructureStateType.Completed);
            }

            _structure.PrintLogWithStructureAction(
                $"Repair stopped with state: {_structure.StateMachine.CurrentState.StateType}");
        }

        private void Clear()
        {
            _structure.RepairWork.OnDone -= HandleRepairEnd;
            _structure.RepairWork.OnDeleted -= HandleRepairEnd;
            _structure.CurrentWork = null;
        }
    }
}
