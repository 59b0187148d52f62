/*
 * Adds building visuals to the shared repair state. After base entry it sets the building's
 * capacity, syncs the material adaptation value to the current partial value, and picks element
 * styles by whether that value has reached 1.
 */
using Gameplay.Buildings;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingRepairingState : RepairingState
    {
        private readonly Building _building;

        public BuildingRepairingState(Building building, Controllers.StockroomsController stockroomsController,
            EconomyConfig economyConfig, Zenject.SignalBus signalBus) :
            base(building, stockroomsController, economyConfig, signalBus)
        {
            _building = building;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            base.Enter(previousState);
            StateMachineSharedData.SetCapacityToBuilding();
            _building.BuildingMaterialChanger.SetAdaptationValue(_building.PartialBuildingHandler.CurrentPartialValue);
            // A value of exactly 1 sets the first style flag to true; 0.99 sets it to false.
            if (_building.PartialBuildingHandler.CurrentPartialValue >= 1f)
                _building.SetBuildingElementsStyle(true, true);
            else
                _building.SetBuildingElementsStyle(false, true);
        }
    }
}
