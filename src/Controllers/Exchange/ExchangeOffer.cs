/*
 * Base for an open exchange session between a squad and a second party shown in a second info
 * panel. StartExchange makes sure the squad is selected and its panel is visible, clears its ready
 * state, and lets the subclass open the second panel. It then strips buttons from both panels and
 * subscribes to every event that should end the exchange. InterruptExchange undoes this once,
 * closes the second panel and raises OnInterrupt.
 */
using System;
using Gameplay.Units;
using Gameplay.Units.Player;
using UI.InfoPanels;

namespace Controllers.Exchange
{
	public abstract class ExchangeOffer
	{
		protected readonly Group SquadInExchange;
		protected readonly InfoPanelController InfoPanelController;
		protected SquadsController SquadsController;
		protected bool Interruted;
		/// <summary>
		/// Raised at the end of the first InterruptExchange call; ExchangeController uses it to
		/// clear its state.
		/// </summary>
		public Action<ExchangeOffer> OnInterrupt;

		protected ExchangeOffer(Group squadInExchange, InfoPanelController infoPanelController, SquadsController squadsController)
		{
			SquadInExchange = squadInExchange;
			InfoPanelController = infoPanelController;
			SquadsController = squadsController;
		}

		public virtual void StartExchange()
		{
			// An unselected squad gets its panel shown and is selected; a selected squad gets its
			// panel reopened only when no panel is displayed.
			if (!SquadInExchange.SelectionHandler.Selected)
			{
				SquadsController.ShowSquadInfoPanel(SquadInExchange);
				SquadInExchange.SelectionHandler.Select(true);
			}
			else if (InfoPanelController.CurrentDisplayedPanel == null)
			{
				SquadsController.ShowSquadInfoPanel(SquadInExchange);
			}

			SquadInExchange.PlayerGroupStatusHandler.SetReadyForExchangeState(false);

			// The second panel must exist before the following lines, which all act on
			// CurrentSecondDisplayedPanel.
			ShowSecondPanel();
            InfoPanelController.CurrentDisplayedPanel.HideFooterButtons();
            if (InfoPanelController.CurrentDisplayedPanel is SquadPanelInfo squadInfoPanelInExchange)
			{
				squadInfoPanelInExchange.HideAndBlockUpdateReplenishButton();
			}
			
			if (InfoPanelController.CurrentSecondDisplayedPanel is SquadPanelInfo secondSquadInfoPanel)
			{
				secondSquadInfoPanel.HideAndBlockUpdateReplenishButton();
			}
            
            InfoPanelController.CurrentSecondDisplayedPanel.HideNextPrevButtons();
            InfoPanelController.CurrentSecondDisplayedPanel.HideFooterButtons();
            InfoPanelController.CurrentSecondDisplayedPanel.HideUnusedModules();
            InfoPanelController.CurrentSecondDisplayedPanel.SetDragBlockStatus(false);
			// The exchange ends when either panel closes, when any order is added or given to the
			// squad, when its status leaves Idle or None, or when it is deselected.
			InfoPanelController.CurrentDisplayedPanel.OnClosePanelAction += InterruptExchange;
			InfoPanelController.CurrentSecondDisplayedPanel.OnClosePanelAction += InterruptExchange;
			SquadInExchange.OrdersHandlers.OnTriedToAddOrGiveOrder += InterruptExchange;
			SquadInExchange.PlayerGroupStatusHandler.OnStatusChange += HandleSquadStatusChanged;
			SquadInExchange.SelectionHandler.OnUnselected += InterruptExchange;
		}

		private void HandleSquadStatusChanged()
		{
			// Idle and None are the only statuses compatible with an ongoing exchange.
			if (SquadInExchange.PlayerGroupStatusHandler.Status != PlayerGroupStatus.Idle &&
			    SquadInExchange.PlayerGroupStatusHandler.Status != PlayerGroupStatus.None)
			{
				InterruptExchange();
			}
		}

		protected abstract void ShowSecondPanel();

		/// <summary>
		/// The two overloads adapt event signatures to the parameterless InterruptExchange.
		/// </summary>
		private void InterruptExchange(SpecificPanelInfo infoPanel)
		{
			InterruptExchange();
		}

		private void InterruptExchange(Group squad)
		{
			InterruptExchange();
		}

		protected virtual void InterruptExchange()
		{
			// Several triggers can fire for one session, so repeat calls return early and
			// OnInterrupt is raised at most once.
			if (Interruted)
			{
				return;
			}
			Interruted = true;
			// Panel handlers are removed before CloseCurrentPanel below, so closing the second
			// panel does not call back into this method.
			InfoPanelController.CurrentDisplayedPanel.OnClosePanelAction -= InterruptExchange;
			if (InfoPanelController.CurrentDisplayedPanel is SquadPanelInfo squadInfoPanelInExchange)
			{
				squadInfoPanelInExchange.AllowUpdateReplenishButton();
			}

			InfoPanelController.CurrentSecondDisplayedPanel.OnClosePanelAction -= InterruptExchange;
			if (InfoPanelController.CurrentSecondDisplayedPanel is SquadPanelInfo secondSquadInfoPanel)
			{
				secondSquadInfoPanel.AllowUpdateReplenishButton();
			}

			SquadInExchange.OrdersHandlers.OnTriedToAddOrGiveOrder -= InterruptExchange;
			SquadInExchange.PlayerGroupStatusHandler.OnStatusChange -= HandleSquadStatusChanged;
			SquadInExchange.SelectionHandler.OnUnselected -= InterruptExchange;
			InfoPanelController.CurrentSecondDisplayedPanel.HideNextPrevButtons();
			InfoPanelController.CurrentDisplayedPanel.ShowFooterButtons();
			InfoPanelController.CloseCurrentPanel(InfoPanelController.CurrentSecondDisplayedPanel);
			OnInterrupt?.Invoke(this);
		}
	}
}
