using Controllers.Exchange;
using Gameplay.Buildings;
using UnityEngine;
using Zenject;

namespace Gameplay.Units
{
    /// <summary>
    /// Starts a squad split: clears the cursor, ends the current order, stops movement, creates an
    /// empty squad at the same spot and opens an exchange between the two.
    /// </summary>
    public class SquadSplitPreparer
    {
        private ExchangeController _exchangeController;
        private SquadsCreator _squadsCreator;

        [Inject]
        public void Construct(SquadsCreator squadsCreator, ExchangeController exchangeController)
        {
            _squadsCreator = squadsCreator;
            _exchangeController = exchangeController;
        }

        public void PrepareSquadForSplit(Group mainSquad)
        {
            GameInput.CursorsManager.SelectDefaultCursor();
            mainSquad.OrdersHandlers.EndCurrentOrder();
            mainSquad.StopMoving();
            // Created at the main squad's position so the exchange partner is right next to it.
            var emptySquad = _squadsCreator.CreateEmptySquadAt(mainSquad.transform.position);
            _exchangeController.StartExchangeBetweenSplitSquad(mainSquad, emptySquad);
            
            LogPrinter.PrintLog($"Split procedure started, concerns group with id: {mainSquad.Id}", "Player Action - ", null, false);
        }
    }
}
