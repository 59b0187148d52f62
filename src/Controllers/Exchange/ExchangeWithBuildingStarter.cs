/*
 * Starter that counts the squad as near only when it is inside the building, and otherwise sends
 * it there with a move-to-building order.
 */
using System;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units;
using Gameplay.Units.Orders;

namespace Controllers.Exchange
{
	public class ExchangeWithBuildingStarter : ExchangeStarter
	{
		public Building Building { get; private set; }
		public Action<ExchangeWithBuildingStarter, Group, Building> OnStartExchangeInvoked;

		public ExchangeWithBuildingStarter(Group squadInExchange, SquadsController squadsController,
			Building building) : base(squadInExchange, squadsController)
		{
			Building = building;
		}

		public override bool CheckIsNearAim()
		{
			return SquadInExchange.IsInsideEnterable(Building);
		}

		protected override Order CreateOrderToMove()
		{
			return new MoveToBuildingOrder(Building);
		}

		protected override void InvokeStartingExchange()
		{
			// The starter itself is passed along so the controller can unsubscribe it and remove
			// it from its pending list.
			OnStartExchangeInvoked?.Invoke(this, SquadInExchange, Building);
		}
	}
}
