/*
 * Starts an exchange between two squads. The first squad follows the second and counts as arrived
 * when it is within 2.5 units while the second squad stands idle and still. The starter then
 * raises OnStartExchangeInvoked with itself and both squads.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Orders;
using UnityEngine;

namespace Controllers.Exchange
{
    public class ExchangeWithSquadStarter : ExchangeStarter
    {
        public Action<ExchangeWithSquadStarter, Group, Group> OnStartExchangeInvoked;
        private Group _secondSquad;


        public ExchangeWithSquadStarter(Group squadInExchange, SquadsController squadsController, Group secondSquad) : base(squadInExchange, squadsController)
        {
            _secondSquad = secondSquad;
        }

        public override bool CheckIsNearAim()
        {
            // The leading check uses Unity's object test, so a destroyed second squad never counts
            // as near.
            return _secondSquad && Vector3.Distance(SquadInExchange.transform.position, _secondSquad.transform.position) < 2.5f 
                                && !_secondSquad.Movement.IsMoving() && _secondSquad.StateMachine.InState(Core.States.StateType.Idle);
        }


        protected override Order CreateOrderToMove()
        {
            // Two squads on foot follow at 1, well inside the 2.5 arrival range. With a vehicle on
            // either side, the follow distance equals that range.
            if (SquadInExchange.VehicleHandler.HaveVehicle() || _secondSquad.VehicleHandler.HaveVehicle())
                return new FollowOrder(_secondSquad, 2.5f);
      
            return new FollowOrder(_secondSquad, 1f);
        }

        protected override void InvokeStartingExchange()
        {
            OnStartExchangeInvoked?.Invoke(this, SquadInExchange, _secondSquad);
        }
    }
}
