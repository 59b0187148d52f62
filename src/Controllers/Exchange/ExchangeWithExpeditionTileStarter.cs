/*
 * Starts an exchange between a squad and an expedition tile. The squad is ordered into the tile
 * and counts as arrived once it is inside the tile's enterable. The starter then raises
 * OnStartExchangeInvoked with itself, the squad and the tile.
 */
using System;
using Expedition;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units;
using Gameplay.Units.Orders;


namespace Controllers.Exchange
{
    public class ExchangeWithExpeditionTileStarter : ExchangeStarter
    {
        public Action<ExchangeWithExpeditionTileStarter, Group, ExpeditionTile> OnStartExchangeInvoked;

        public ExpeditionTile ExpeditionTile { get; private set; }

        public ExchangeWithExpeditionTileStarter(Group squadInExchange, SquadsController squadsController, ExpeditionTile expeditionTile) : base(squadInExchange,squadsController)
        {
            ExpeditionTile = expeditionTile;
        }

        public override bool CheckIsNearAim()
        {
            return SquadInExchange.IsInsideEnterable(ExpeditionTile.TilerTile);
        }

        protected override Order CreateOrderToMove()
        {
            return new MoveToExpeditionTileOrder(ExpeditionTile.TilerTile, true);
        }

        protected override void InvokeStartingExchange()
        {
            OnStartExchangeInvoked?.Invoke(this, SquadInExchange, ExpeditionTile);
        }
    }

}
