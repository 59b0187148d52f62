/*
 * Runs a building's extra adaptation phase. Entry updates the icon, creates and activates the
 * extra adaptation work, requests workers for it, and picks element styles from the construction
 * progress. Exit deletes that work only if it is still the building's current work.
 */
using Gameplay.Buildings;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingExtraAdaptingState : StructureState
    {
        private readonly Building _building;
        private readonly Controllers.StockroomsController _stockroomsController;
        private readonly SignalBus _signalBus;
        private readonly Audio.AudioManager _audioManager;
        public override StructureStateType StateType => StructureStateType.ExtraAdapting;

        public BuildingExtraAdaptingState(
            Building building,
            SignalBus signalBus,
            Controllers.StockroomsController stockroomsController,
            Audio.AudioManager audioManager)
        {
            _building = building;
            _signalBus = signalBus;
            _stockroomsController = stockroomsController;
            _audioManager = audioManager;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            SetIcon();
            InitializeExtraAdaptWork();
            // At a partial value of 1 or more, the first style flag is true; below 1 it is false.
            // The second flag is true in both cases.
            if (_building.PartialBuildingHandler.CurrentPartialValue >= 1)
            {
                _building.SetBuildingElementsStyle(true, true);
            }
            else
            {
                _building.SetBuildingElementsStyle(false, true);
            }
        }

        public override void Exit(StructureStateType nextState)
        {
            ClearExtraAdaptationWork();
        }

        private void InitializeExtraAdaptWork()
        {
            _building.InitializeExtraAdaptingWork(_stockroomsController);
            _building.ExtraAdaptationWork.ActivateWorkplace();
            var config = Configs.GetConfig<EconomyConfig>();
            var maxWorkers = config.maxAutoAssignWorkers;
            // Asks for the draft's max workers clamped to 0..maxAutoAssignWorkers. For example, a
            // draft value of 6 with a cap of 4 requests 4.
            _signalBus.Fire(new AssignWorkersSignal(_building.ExtraAdaptationWork,
                Mathf.Clamp(_building.CountMaxWorkersFromDraft(), 0, maxWorkers)));
        }

        private void SetIcon()
        {
            if (_building.StructureIcon)
            {
                _building.StructureIcon.OnExtraAdaptingStart();
            }
        }

        private void ClearExtraAdaptationWork()
        {
            // Checks identity, so a different work that has replaced CurrentWork is neither
            // deleted nor cleared.
            if (_building.CurrentWork != null && _building.CurrentWork == _building.ExtraAdaptationWork)
            {
                _building.ExtraAdaptationWork.DeleteWork();
                _building.CurrentWork = null;
            }
        }
    }
}
