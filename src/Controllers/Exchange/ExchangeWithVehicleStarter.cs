/*
 * Starts an exchange between a squad and a vehicle. The squad moves to the vehicle's position and
 * counts as arrived within 2 units of it. The starter then raises OnStartExchangeInvoked with
 * itself, the squad and the vehicle.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using UnityEngine;

namespace Controllers.Exchange
{
    public class ExchangeWithVehicleStarter : ExchangeStarter
    {
        public Action<ExchangeWithVehicleStarter, Group, Vehicle> OnStartExchangeInvoked;
        private Vehicle _vehicle;


        public ExchangeWithVehicleStarter(Group squadInExchange, SquadsController squadsController, Vehicle vehicle) : base(squadInExchange, squadsController)
        {
            _vehicle = vehicle;
        }

        public override bool CheckIsNearAim()
        {
            return Vector3.Distance(SquadInExchange.transform.position, _vehicle.transform.position) < 2f;
        }

        protected override Order CreateOrderToMove()
        {
            // The target is the vehicle's position at the moment the order is made, so a vehicle
            // that moves afterwards is not followed.
            return new MoveOrder(_vehicle.transform.position, true);
        }

        protected override void InvokeStartingExchange()
        {
            OnStartExchangeInvoked?.Invoke(this, SquadInExchange, _vehicle);
        }
    }
}
