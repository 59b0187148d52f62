/*
 * Wraps the shared repair state for placeable structures, notifying the structure when repair
 * starts and ends around the base entry and exit.
 */
using Gameplay.Buildings;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class PlaceableStructureRepairingState : RepairingState
    {
        private readonly PlaceableStructure _placeableStructure;

        public PlaceableStructureRepairingState(PlaceableStructure placeableStructure,
            Controllers.StockroomsController stockroomsController, EconomyConfig economyConfig,
            Zenject.SignalBus signalBus) :
            base(placeableStructure, stockroomsController, economyConfig, signalBus)
        {
            _placeableStructure = placeableStructure;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            base.Enter(previousState);
            // The start notice follows base entry and the end notice follows base exit, so both
            // run after the base state's own changes.
            _placeableStructure.HandleRepairStarted();
        }

        public override void Exit(StructureStateType nextState)
        {
            base.Exit(nextState);
            _placeableStructure.HandleRepairEnded();
        }
    }
}
