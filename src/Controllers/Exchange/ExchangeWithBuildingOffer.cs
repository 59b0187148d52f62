/*
 * Exchange offer whose second panel is the structure panel of a building.
 */
using Gameplay.Buildings;
using Gameplay.Units;

namespace Controllers.Exchange
{
	public class ExchangeWithBuildingOffer : ExchangeOffer
	{
		private Building _building;

		public ExchangeWithBuildingOffer(Group squadInExchange, InfoPanelController infoPanelController, SquadsController squadsController) : base(squadInExchange, infoPanelController, squadsController)
		{
		}

		/// <summary>
		/// Must be called before StartExchange, since ShowSecondPanel reads the building.
		/// </summary>
		public void SetBuilding(Building building)
		{
			_building = building;
		}

		protected override void ShowSecondPanel()
		{
			InfoPanelController.ShowInfoPanelType(InfoPanelType.structure, _building);
		}
	}
}
