/*
 * Runs an exchange between a squad and a vehicle. SetVehicle must be called before StartExchange,
 * which hooks the vehicle's driver change so that any change, gaining or losing a driver,
 * interrupts the exchange. The hook is removed again on interrupt. The second panel shown is the
 * abandoned car panel, filled with this vehicle.
 */
using Gameplay.Units;
using Gameplay.Vehicles;
using UI.InfoPanels;

namespace Controllers.Exchange
{
    public class ExchangeWithVehicleOffer : ExchangeOffer
    {
        private Vehicle _vehicle;
        private readonly VehiclesController _vehiclesController;

        public ExchangeWithVehicleOffer(Group squadInExchange, InfoPanelController infoPanelController, SquadsController squadsController, VehiclesController vehiclesController) : base(
            squadInExchange, infoPanelController, squadsController)
        {
            _vehiclesController = vehiclesController;
        }
        public void SetVehicle(Vehicle vehicle)
        {
            _vehicle = vehicle;
        }

        public override void StartExchange()
        {
            base.StartExchange();
            _vehicle.OnHasDriverChange += HandleHasDriverChange;
        }

        protected override void InterruptExchange()
        {
            base.InterruptExchange();
            _vehicle.OnHasDriverChange -= HandleHasDriverChange;
        }

        private void HandleHasDriverChange(bool status)
        {
            InterruptExchange();
        }

        protected override void ShowSecondPanel()
        {
            // The result is cast to AbandonedVehiclePanelInfo and used at once, so the
            // abandoned_car panel type must produce that class.
            var panel = InfoPanelController.ShowInfoPanelType(InfoPanelType.abandoned_car, null, null, false) as AbandonedVehiclePanelInfo;
            panel.SetIcon(_vehicle.Data.GroupIcons.iconSprite);
            panel.SetVehicleObject(_vehicle, _vehiclesController.GetVehiclesInfo());
        }
    }
}
