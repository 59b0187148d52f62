/*
 * Implements a cursor mode that picks the other side of an exchange for a squad set earlier
 * through `SetSquadInExchange`. Each frame, `OnUpdate` finds the player squad, the building and
 * the driverless recovered vehicle under the pointer. On primary release, `OnReleasedPrimary`
 * raises one event, chosen in priority order: squad, then a building that is neither repairing nor
 * constructing, then vehicle. Every event passes the squad in exchange as its second argument. An
 * expedition tile is passed in from outside through `SelectExpeditionTile`, and secondary release
 * raises `OnSecondaryReleased`. An exchange tooltip is shown while the cursor is selected.
 */
using Expedition;
using GameInput;
using GameInput.Interfaces;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;
using Utilities.Extensions;

namespace UI
{
    public class StartExchangeCursor : GameCursor, IResettableCursor
    {
        /// <summary>
        /// The squad that started the exchange. It stays null until `SetSquadInExchange` is called,
        /// and every selection event forwards it as is.
        /// </summary>
        private Gameplay.Units.Group _squadInExchange;
        private Gameplay.Buildings.Building _activeBuildingUnderCursor;
        private Gameplay.Units.Group _activeSquadUnderCursor;
        private Gameplay.Vehicles.Vehicle _activeVehicleUnderCursor;

        public System.Action<Gameplay.Buildings.Building, Gameplay.Units.Group> OnBuildingSelected;
        public System.Action<Gameplay.Units.Group, Gameplay.Units.Group> OnGroupSelected;
        public System.Action<Gameplay.Vehicles.Vehicle, Gameplay.Units.Group> OnUnusedVehicleSelected;
        public System.Action<ExpeditionTile, Gameplay.Units.Group> OnExpeditionTileSelected;
        public System.Action OnSecondaryReleased;

        private ExchangeTooltip _exchangeTooltip;

        public override void OnSelected()
        {
            base.OnSelected();

            // Fetched each time the cursor is selected, so `OnDeselected` hides the tooltip that
            // was last shown.
            _exchangeTooltip = TooltipManager.Instance.GetTooltipByType<ExchangeTooltip>();
            _exchangeTooltip.Show();
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);

            // Guards against deselection before `OnSelected` has ever run, when no tooltip has
            // been fetched.
            if (_exchangeTooltip != null)
            {
                _exchangeTooltip.Hide(true);
            }
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnPressedPrimary();

            // Only one event fires per release. A squad hides any building or vehicle under the
            // pointer, and a building that is repairing or constructing is skipped so that a
            // vehicle can still be chosen.
            if (_activeSquadUnderCursor != null)
            {
                OnGroupSelected?.Invoke(_activeSquadUnderCursor, _squadInExchange);
            }
            else if (_activeBuildingUnderCursor != null &&
                     !_activeBuildingUnderCursor.StateMachine.IsRepairing &&
                     !_activeBuildingUnderCursor.StateMachine.IsConstructing)
            {
                OnBuildingSelected?.Invoke(_activeBuildingUnderCursor, _squadInExchange);
            }
            else if (_activeVehicleUnderCursor != null)
            {
                OnUnusedVehicleSelected?.Invoke(_activeVehicleUnderCursor, _squadInExchange);
            } 
        }

        public override void OnReleasedSecondary(float holdTime)
        {
            base.OnReleasedSecondary(holdTime);
            OnSecondaryReleased?.Invoke();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The building lookup takes the hit count from the base cursor.
            var buildingsCount = GetHitsCountUnderPoint;
            _activeBuildingUnderCursor = GetBuildingUnderCursor(buildingsCount);
            // Icon lookups run first. A squad or vehicle found directly in the world then replaces
            // the icon result; a null result from the world lookup leaves the icon result in
            // place.
            _activeSquadUnderCursor = GetSquadIconUnderCursor();
            _activeVehicleUnderCursor = GetUnusedVehicleIconUnderCursor();

            var squadUnderCursor = GetSquadUnderCursor();
            if (squadUnderCursor != null)
            {
                _activeSquadUnderCursor = squadUnderCursor;
            }

            var vehicleUnderCursor = GetVehicleUnderCursor();
            if (vehicleUnderCursor != null)
            {
                _activeVehicleUnderCursor = vehicleUnderCursor;
            }
        }

        public void SelectExpeditionTile(ExpeditionTile expeditionTile)
        {
            OnExpeditionTileSelected?.Invoke(expeditionTile, _squadInExchange);
        }

        private Gameplay.Units.Group GetSquadUnderCursor()
        {
            // This falls back to a vehicle whose owner is a player group, so clicking a crewed
            // player vehicle selects its group.
            var underCursor = this.GetClickableTypeUnderPoint<ClickableMonoBehaviour>();
            // Only squads of Fraction.Player count. Other fractions give null, so clicking them does
            // nothing.
            if (underCursor != null && underCursor.TryGetComponent(out Gameplay.Units.Group squad) &&
                squad.Fraction == Gameplay.Units.Fraction.Player)
            {
                return squad;
            }

            var vehicleUnderCursor = this.GetClickableTypeUnderPoint<Gameplay.Vehicles.Vehicle>();
            if (vehicleUnderCursor != null && vehicleUnderCursor.Owner != null &&
                vehicleUnderCursor.Owner.Fraction == Gameplay.Units.Fraction.Player)
            {
                return vehicleUnderCursor.Owner;
            }

            return null;
        }

        private Gameplay.Vehicles.Vehicle GetVehicleUnderCursor()
        {
            // Only a vehicle with no driver in the `Recovered` state counts; any other vehicle
            // yields null.
            var vehicle = this.GetClickableTypeUnderPoint<Gameplay.Vehicles.Vehicle>();
	        if (vehicle != null && !vehicle.HasDriver &&
	            vehicle.VehicleState == Gameplay.Vehicles.Vehicle.VehicleStates.Recovered)
		        return vehicle;
	        return null;
        }

        /// <summary>
        /// Checks a human icon first and then a vehicle icon on the same clickable. Each icon
        /// resolves to its group only when that group belongs to the player.
        /// </summary>
        private Gameplay.Units.Group GetSquadIconUnderCursor()
        {
            var underCursor = this.GetClickableTypeUnderPoint<ClickableCenterableMonoBehaviour>();
            if (underCursor != null &&
                underCursor.TryGetComponent(out Gameplay.Units.Icons.HumanPointerReferenceHolder humanHolder) &&
                humanHolder.HumanPointer.Group.Fraction == Gameplay.Units.Fraction.Player)
            {
                return humanHolder.HumanPointer.Group;
            }

            if (underCursor != null &&
                underCursor.TryGetComponent(out Gameplay.Units.Icons.VehiclePointerReferenceHolder vehicleHolder) &&
                vehicleHolder.VehiclePointer.Group.Fraction == Gameplay.Units.Fraction.Player)
            {
                return vehicleHolder.VehiclePointer.Group;
            }

            return null;
        }

        /// <summary>
        /// Uses the same driver and state test as `GetVehicleUnderCursor`, applied to whatever
        /// `Vehicle` clickable is under the point.
        /// </summary>
        private Gameplay.Vehicles.Vehicle GetUnusedVehicleIconUnderCursor()
        {
            var vehicle = this.GetClickableTypeUnderPoint<Gameplay.Vehicles.Vehicle>();
            if (vehicle != null && !vehicle.HasDriver &&
			    vehicle.VehicleState == Gameplay.Vehicles.Vehicle.VehicleStates.Recovered)
		        return vehicle;
	        return null;
        }

        public void SetSquadInExchange(Gameplay.Units.Group squadInExchange)
        {
            _squadInExchange = squadInExchange;
        }

        public void Reset()
        {
            
        }
    }
}
