/*
 * Exchange offer whose second panel is the expedition tile panel.
 */
using Expedition;
using Gameplay.Units;
using UI.InfoPanels;

namespace Controllers.Exchange
{
	public class ExchangeWithExpeditionTileOffer : ExchangeOffer
	{
		private ExpeditionTile _expeditionTile;

		public ExchangeWithExpeditionTileOffer(Group squadInExchange, InfoPanelController infoPanelController, SquadsController squadsController) : base(squadInExchange, infoPanelController, squadsController)
		{
		}

		/// <summary>
		/// Must be called before StartExchange, since ShowSecondPanel reads the tile.
		/// </summary>
		public void SetExpeditionTile(ExpeditionTile expeditionTile)
		{
			_expeditionTile = expeditionTile;
		}

		/// <summary>
		/// The panel returned for the expedition_tile type is cast and loaded with the tile's
		/// TilerTile.
		/// </summary>
		protected override void ShowSecondPanel()
		{
			((ExpeditionTilePanelInfo) InfoPanelController.ShowInfoPanelType(InfoPanelType.expedition_tile)).Load(_expeditionTile.TilerTile);
		}
	}
}
