/*
 * Brings a squad to its exchange target before an exchange begins. MoveSquadToAimIfNeed starts at
 * once when the subclass reports the squad is near. Otherwise it gives a move order and waits for
 * it to complete, fail or be canceled. On completion the exchange starts at once if the squad is
 * the only selection; if not, the squad announces readiness, holds with a stay order and waits to
 * be clicked.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;

namespace Controllers.Exchange
{
	public abstract class ExchangeStarter
	{
		public Action<ExchangeStarter> OnExchangeStarterInterrupt;
		private readonly SquadsController _squadsController;
		/// <summary>
		/// Kept so the completion and failure handlers can detach from the same order.
		/// </summary>
		private Order _moveOrder;
		public Group SquadInExchange { get; private set; }

		public abstract bool CheckIsNearAim();

		protected abstract Order CreateOrderToMove();

		protected abstract void InvokeStartingExchange();

		public ExchangeStarter(Group squadInExchange, SquadsController squadsController)
		{
			SquadInExchange = squadInExchange;
			_squadsController = squadsController;
		}

		public void MoveSquadToAimIfNeed()
		{
			if (CheckIsNearAim())
			{
				InvokeStartingExchange();
				return;
			}

			_moveOrder = CreateOrderToMove();
			// Handlers are attached before GiveOrder so an early outcome is not missed.
			_moveOrder.OnCompleted += HandleMoveOrderComplete;
			_moveOrder.OnCanceled += HandleMoveOrderFailed;
			_moveOrder.OnFailed += HandleMoveOrderFailed;
			SquadInExchange.OrdersHandlers.GiveOrder(_moveOrder, true);
		}

		private void HandleMoveOrderComplete(Order order)
		{
			_moveOrder.OnCompleted -= HandleMoveOrderComplete;
			_moveOrder.OnCanceled -= HandleMoveOrderFailed;
			_moveOrder.OnFailed -= HandleMoveOrderFailed;
			// Example: with this squad plus one other selected, the count is 2, so the squad waits
			// for a click instead of starting.
			if (SquadInExchangeIsOnlySelected())
			{
				InvokeStartingExchange();
				return;
			}
			
			SquadInExchange.Radio.SayReadyForExchange(SquadInExchange);
			SquadInExchange.PlayerGroupStatusHandler.SetReadyForExchangeState(true);
			SquadInExchange.OnClickedForExchange += HandleClickedForExchange;
			
			// Holds the squad in place while it waits for the click.
			SquadInExchange.OrdersHandlers.AddFirstOrder(new StayOrder());
		}
		
		private bool SquadInExchangeIsOnlySelected()
		{
			return SquadInExchange.SelectionHandler.Selected && _squadsController.SelectedSquads.Count == 1;
		}

		private void HandleClickedForExchange(Group squadInExchange)
		{
			SquadInExchange.OnClickedForExchange -= HandleClickedForExchange;
			InvokeStartingExchange();
		}

		/// <summary>
		/// The order argument is not read, so callers may pass null.
		/// </summary>
		public void HandleMoveOrderFailed(Order order)
		{
			_moveOrder.OnCompleted -= HandleMoveOrderComplete;
			_moveOrder.OnCanceled -= HandleMoveOrderFailed;
			_moveOrder.OnFailed -= HandleMoveOrderFailed;
			SquadInExchange.OnClickedForExchange -= HandleClickedForExchange;
			SquadInExchange.PlayerGroupStatusHandler.SetReadyForExchangeState(false);
			OnExchangeStarterInterrupt?.Invoke(this);
		}
	}
}
