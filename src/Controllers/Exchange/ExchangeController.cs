/*
 * Runs the flow that lets a squad exchange with a building, another squad, an unused vehicle or an
 * expedition tile. StartExchangeProcedure switches to an exchange cursor, and each target picked
 * with it produces a starter that either starts at once or first moves the squad to the target.
 * When a starter fires, the matching start handler records the participants, adds a stay order and
 * opens an offer. When that offer is interrupted, the recorded state is cleared. Building starters
 * stay listed from creation until they start or are interrupted, so IsInOrderedExchange can report
 * a squad that is on its way to a building.
 */
using System;
using System.Collections.Generic;
using Expedition;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using GameInput;
using JetBrains.Annotations;
using UI;
using UI.InfoPanels;
using UnityEngine;

namespace Controllers.Exchange
{
	public class ExchangeController : IDisposable
	{
		private readonly InfoPanelController _infoPanelController;
		private readonly StartExchangeCursor _startExchangeCursor;
		private readonly SquadsController _squadsController;
		private readonly VehiclesController _vehiclesController;
		/// <summary>
		/// These four fields describe the running exchange; the start handlers set them and
		/// HandleExchangeInterrupted sets all of them back to null.
		/// </summary>
		private Group _squadInExchange;
		private Building _selectedBuildingForExchange;
		private Group _secondSquadInExchange;
		private ExpeditionTilerTile _selectedTilerInExchange;

		/// <summary>
		/// True from the moment an offer is started until its OnInterrupt reaches
		/// HandleExchangeInterrupted.
		/// </summary>
		public bool IsInExchange { get; private set; }
		public Group SquadInExchange => _squadInExchange;
		public Group SecondSquadInExchange => _secondSquadInExchange;
		public IEnterable SelectedBuildingForExchange => _selectedBuildingForExchange;
		public IEnterable SelectedTilerInExchange => _selectedTilerInExchange;
		/// <summary>
		/// Building starters still waiting to fire; entries leave when their start or interrupt
		/// event reaches this controller.
		/// </summary>
		private readonly List<ExchangeWithBuildingStarter> _activeBuildingStarters = new();

		public ExchangeController(InfoPanelController infoPanelController, SquadsController squadsController,
			VehiclesController vehiclesController)
		{
			_infoPanelController = infoPanelController;
			_squadsController = squadsController;
			_vehiclesController = vehiclesController;
			// The cursor is owned here; its events route each picked target back with the squad
			// set through SetSquadInExchange, and Dispose detaches them.
			_startExchangeCursor = new StartExchangeCursor();
			_startExchangeCursor.OnBuildingSelected += HandleBuildingSelected;
			_startExchangeCursor.OnGroupSelected += HandleGroupSelected;
			_startExchangeCursor.OnUnusedVehicleSelected += HandleUnusedVehicleSelected;
			_startExchangeCursor.OnExpeditionTileSelected += HandleExpeditionTileSelected;
			_startExchangeCursor.OnSecondaryReleased += HandleSecondaryReleased;
		}

		public void Dispose()
		{
			_startExchangeCursor.OnBuildingSelected -= HandleBuildingSelected;
			_startExchangeCursor.OnGroupSelected -= HandleGroupSelected;
			_startExchangeCursor.OnUnusedVehicleSelected -= HandleUnusedVehicleSelected;
			_startExchangeCursor.OnSecondaryReleased -= HandleSecondaryReleased;
			_startExchangeCursor.OnExpeditionTileSelected -= HandleExpeditionTileSelected;
		}

		public void StartExchangeProcedure(Group squadInExchange)
		{
			CursorsManager.SelectCursor(_startExchangeCursor);
			_startExchangeCursor.SetSquadInExchange(squadInExchange);

			LogPrinter.PrintLog("Exchange procedure started, concerns group with id: " + squadInExchange.Id,
				"Player Action - ");
		}

		/// <summary>
		/// Skips the starter and any movement; the group overload below returns without effect when
		/// the second squad is null.
		/// </summary>
		public void StartExchangeBetweenSplitSquad(Group mainSquad, Group emptySquad) => HandleGroupExchangeStart(mainSquad, emptySquad);
		private void HandleSecondaryReleased() => _squadsController.SetSquadCursor(false);

		private void HandleBuildingSelected(Building building, Group squadInExchange)
		{
			_squadsController.SetSquadCursor(false);
			var squadStarter = new ExchangeWithBuildingStarter(squadInExchange, _squadsController, building);
			// Events are hooked before MoveSquadToAimIfNeed because a squad already inside the
			// building makes the starter fire during that call.
			squadStarter.OnStartExchangeInvoked += HandleBuildingExchangeStart;
			squadStarter.OnExchangeStarterInterrupt += HandleExchangeStarterInterrupt;
			squadStarter.MoveSquadToAimIfNeed();
			// Only squads whose current enterable is not the building's are tracked, so a squad
			// already in it never appears in the pending list.
			if (squadInExchange.Enterable != building.Enterable)
			{
				_activeBuildingStarters.Add(squadStarter);
			}
		}

		private void HandleGroupSelected(Group squad, Group squadInExchange)
		{
			// Picking the exchanging squad itself does nothing.
			if (squadInExchange != squad)
			{
				_squadsController.SetSquadCursor(false);
				// Only the start event is hooked here; squad, vehicle and tile starters are not
				// added to the pending list.
				var exchangeStarter = new ExchangeWithSquadStarter(squadInExchange, _squadsController, squad);
				exchangeStarter.OnStartExchangeInvoked += HandleGroupExchangeStart;
				exchangeStarter.MoveSquadToAimIfNeed();
			}
		}

		private void HandleUnusedVehicleSelected(Vehicle vehicle, Group squadInExchange)
		{
			_squadsController.SetSquadCursor(false);
			var starter = new ExchangeWithVehicleStarter(squadInExchange, _squadsController, vehicle);
			starter.OnStartExchangeInvoked += HandleVehicleExchangeStart;
			starter.MoveSquadToAimIfNeed();
		}

		private void HandleExpeditionTileSelected(ExpeditionTile tile, Group squadInExchange)
		{
			_squadsController.SetSquadCursor(false);
			var starter = new ExchangeWithExpeditionTileStarter(squadInExchange, _squadsController, tile);
			starter.OnStartExchangeInvoked += HandleExpeditionTileExchangeStart;
			starter.MoveSquadToAimIfNeed();
		}

		private void HandleExchangeStarterInterrupt(ExchangeStarter starter)
		{
			// Building starters are also dropped from the pending list so IsInOrderedExchange
			// stops reporting them.
			starter.OnExchangeStarterInterrupt -= HandleExchangeStarterInterrupt;
			if (starter is ExchangeWithBuildingStarter starterWithBuilding)
			{
				_activeBuildingStarters.Remove(starterWithBuilding);
			}
		}

		private void HandleBuildingExchangeStart(ExchangeWithBuildingStarter exchangeStarter, Group squadInExchange,
			Building building)
		{
			IsInExchange = true;
			exchangeStarter.OnStartExchangeInvoked -= HandleBuildingExchangeStart;
			exchangeStarter.OnExchangeStarterInterrupt -= HandleExchangeStarterInterrupt;
			// The starter has fired, so it is no longer pending for IsInOrderedExchange.
			_activeBuildingStarters.Remove(exchangeStarter);
			_squadInExchange = squadInExchange;
			_selectedBuildingForExchange = building;
			var exchangeOffer = new ExchangeWithBuildingOffer(squadInExchange, _infoPanelController, _squadsController);
			exchangeOffer.OnInterrupt += HandleExchangeInterrupted;
			exchangeOffer.SetBuilding(building);
			// The stay order is placed before StartExchange, which subscribes to the squad's order
			// and status events.
			AddStayOrderIfNeeded(squadInExchange);
			exchangeOffer.StartExchange();
		}

		private void HandleExpeditionTileExchangeStart(ExchangeWithExpeditionTileStarter exchangeStarter,
			Group squadInExchange,
			ExpeditionTile expeditionTile)
		{
			IsInExchange = true;
			exchangeStarter.OnStartExchangeInvoked -= HandleExpeditionTileExchangeStart;
			exchangeStarter.OnExchangeStarterInterrupt -= HandleExchangeStarterInterrupt;
			_squadInExchange = squadInExchange;
			// Only the tile's TilerTile is stored; it is what SelectedTilerInExchange exposes.
			_selectedTilerInExchange = expeditionTile.TilerTile;
			var exchangeOffer = new ExchangeWithExpeditionTileOffer(squadInExchange, _infoPanelController, _squadsController);
			exchangeOffer.OnInterrupt += HandleExchangeInterrupted;
			exchangeOffer.SetExpeditionTile(expeditionTile);
			AddStayOrderIfNeeded(squadInExchange);
			exchangeOffer.StartExchange();
		}

		private void HandleGroupExchangeStart(ExchangeWithSquadStarter exchangeStarter, Group squadInExchange,
			[CanBeNull] Group secondSquad)
		{
			exchangeStarter.OnStartExchangeInvoked -= HandleGroupExchangeStart;
			// With no second squad, the starter's failure path runs instead of an exchange.
			if (!secondSquad)
			{
				exchangeStarter.HandleMoveOrderFailed(null);
				return;
			}
			
			// If the squad is no longer near the other squad, nothing starts and no state is
			// recorded.
			if (exchangeStarter.CheckIsNearAim())
			{
				HandleGroupExchangeStart(squadInExchange, secondSquad);
			}
		}

		private void HandleGroupExchangeStart(Group squadInExchange, Group secondSquad)
		{
			if (secondSquad == null)
			{
				return;
			}
			IsInExchange = true;
			_squadInExchange = squadInExchange;
			_secondSquadInExchange = secondSquad;
			// An empty second squad, such as the empty half passed to
			// StartExchangeBetweenSplitSquad, is put into its exchange-inactive state.
			if (_secondSquadInExchange.IsEmpty())
            {
                _secondSquadInExchange.SetExchangeInactiveState();
            }
			var exchangeOffer = new ExchangeWithSquadOffer(squadInExchange, _infoPanelController, _squadsController);
			exchangeOffer.OnInterrupt += HandleExchangeInterrupted;
			exchangeOffer.SetSecondSquad(secondSquad);
			AddStayOrderIfNeeded(squadInExchange);
			exchangeOffer.StartExchange();
		}

		private void HandleVehicleExchangeStart(ExchangeWithVehicleStarter exchangeStarter, Group squadInExchange,
			Vehicle vehicle)
		{
			exchangeStarter.OnStartExchangeInvoked -= HandleVehicleExchangeStart;
			// The exchange opens only when the squad is near and the vehicle has no driver;
			// otherwise the request is dropped and IsInExchange is left unchanged.
			if (exchangeStarter.CheckIsNearAim() && !vehicle.HasDriver)
			{
				IsInExchange = true;
				_squadInExchange = squadInExchange;
				var exchangeOffer =
					new ExchangeWithVehicleOffer(squadInExchange, _infoPanelController,
						_squadsController, _vehiclesController);
				exchangeOffer.SetVehicle(vehicle);
				exchangeOffer.OnInterrupt += HandleExchangeInterrupted;
				AddStayOrderIfNeeded(squadInExchange);
				exchangeOffer.StartExchange();
			}
		}

		private void HandleExchangeInterrupted(ExchangeOffer offer)
		{
			IsInExchange = false;
			offer.OnInterrupt -= HandleExchangeInterrupted;
			// The stay order is ended only if it is still the squad's current order.
			if (_squadInExchange.OrdersHandlers.CurrentOrder is StayOrder)
			{
				_squadInExchange.OrdersHandlers.EndCurrentOrder();
			}

			_squadInExchange = null;
			_selectedBuildingForExchange = null;
			_secondSquadInExchange = null;
			_selectedTilerInExchange = null;
		}

		private static void AddStayOrderIfNeeded(Group squadInExchange)
		{
			// Avoids stacking a second stay order when one is already current.
			if (squadInExchange.OrdersHandlers.CurrentOrder is not StayOrder)
			{
				squadInExchange.OrdersHandlers.AddFirstOrder(new StayOrder());
			}
		}

		/// <summary>
		/// Matches on the building's Enterable, so it is true only while a building starter for
		/// this exact group and enterable is pending.
		/// </summary>
		public bool IsInOrderedExchange(Group group, IEnterable enterable)
		{
			foreach (var buildingStarter in _activeBuildingStarters)
			{
				if (buildingStarter.SquadInExchange == group && buildingStarter.Building.Enterable == enterable)
				{
					return true;
				}
			}

			return false;
		}
	}
}
