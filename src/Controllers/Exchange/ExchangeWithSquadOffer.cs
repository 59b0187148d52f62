/*
 * Runs an exchange between two squads once it has started. SetSecondSquad must be called before
 * StartExchange. StartExchange hooks the second squad's order attempts, status changes and
 * destruction so that any of them interrupts the exchange; it also takes the driver role off every
 * member of each squad that has a vehicle and disables member dragging in the shown squad panels.
 * InterruptExchange undoes each of these steps.
 */
using Gameplay.Units;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;

namespace Controllers.Exchange
{
    public class ExchangeWithSquadOffer : ExchangeOffer
    {
        private Group _secondSquad;

        public ExchangeWithSquadOffer(Group squadInExchange, InfoPanelController infoPanelController, SquadsController squadsController) : base(squadInExchange, infoPanelController, squadsController)
        {
        }

        public void SetSecondSquad(Group secondSquad)
        {
            _secondSquad = secondSquad;
        }

        public override void StartExchange()
        {
            base.StartExchange();
            // Each subscription here is removed in InterruptExchange, so the two lists must stay
            // in step.
            _secondSquad.OrdersHandlers.OnTriedToAddOrGiveOrder += InterruptExchange;
            _secondSquad.PlayerGroupStatusHandler.OnStatusChange += HandleSecondSquadStatusChanged;
            _secondSquad.OnDestroyed += HandleSecondGroupDestroyed;
            if (SquadInExchange.VehicleHandler.HaveVehicle())
            {
                // While the exchange runs, no member of a squad with a vehicle drives, and the
                // vehicle reports no driver.
                foreach (Gameplay.Units.Characters.Character character in SquadInExchange.Characters)
                    character.VehicleModule.SetIsDriver(false);
                SquadInExchange.VehicleHandler.Vehicle.SetHasDriverStatus(false);
            }

            if (_secondSquad.VehicleHandler.HaveVehicle())
            {
                foreach (Gameplay.Units.Characters.Character character in _secondSquad.Characters)
                    character.VehicleModule.SetIsDriver(false);
                _secondSquad.VehicleHandler.Vehicle.SetHasDriverStatus(false);
            }

            SetSquadMembersDrag(false);
        }


        protected override void InterruptExchange()
        {
            base.InterruptExchange();
            _secondSquad.OrdersHandlers.OnTriedToAddOrGiveOrder -= InterruptExchange;
            _secondSquad.PlayerGroupStatusHandler.OnStatusChange -= HandleSecondSquadStatusChanged;
            _secondSquad.OnDestroyed -= HandleSecondGroupDestroyed;

            // Only the first member becomes driver again, and only if the squad still has members.
            // A squad left empty keeps a vehicle with no driver.
            if (SquadInExchange.IsEmpty() == false && SquadInExchange.VehicleHandler.HaveVehicle())
            {
                SquadInExchange.Characters[0].VehicleModule.SetIsDriver(true);
                SquadInExchange.VehicleHandler.Vehicle.SetHasDriverStatus(true);
            }

            if (_secondSquad.IsEmpty() == false && _secondSquad.VehicleHandler.HaveVehicle())
            {
                _secondSquad.Characters[0].VehicleModule.SetIsDriver(true);
                _secondSquad.VehicleHandler.Vehicle.SetHasDriverStatus(true);
            }

            // Both squads are checked for emptiness after the driver roles are settled.
            SquadInExchange.CheckEmptiness();
            _secondSquad.CheckEmptiness();

            SetSquadMembersDrag(true);
        }

        private void HandleSecondGroupDestroyed(GameObject obj)
        {
            InterruptExchange();
        }

        private void SetSquadMembersDrag(bool status)
        {
            // Either shown panel may be absent or not a squad panel, and only squad panels get the
            // drag setting.
            var firstSquadInfoPanel = InfoPanelController.CurrentDisplayedPanel as SquadPanelInfo;
            var secondSquadInfoPanel = InfoPanelController.CurrentSecondDisplayedPanel as SquadPanelInfo;

            if (firstSquadInfoPanel != null)
            {
                firstSquadInfoPanel.SetSquadMembersDrag(status);
            }

            if (secondSquadInfoPanel != null)
            {
                secondSquadInfoPanel.SetSquadMembersDrag(status);
            }
        }


        /// <summary>
        /// Both Idle and None keep the exchange alive. Any other status ends it.
        /// </summary>
        private void HandleSecondSquadStatusChanged()
        {
            if (_secondSquad.PlayerGroupStatusHandler.Status != Gameplay.Units.Player.PlayerGroupStatus.Idle && _secondSquad.PlayerGroupStatusHandler.Status != Gameplay.Units.Player.PlayerGroupStatus.None)
            {
                InterruptExchange();
            }
        }

        protected override void ShowSecondPanel()
        {
            SquadsController.ShowSquadInfoPanel(_secondSquad, false);
        }
    }
}
