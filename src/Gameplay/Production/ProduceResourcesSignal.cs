/*
 * Signal listing produced resource parts. The given list is stored, not copied, so the read-only
 * view follows later changes to it.
 */
using System.Collections.Generic;

namespace Gameplay.Production
{
    public readonly struct ProduceResourcesSignal
    {
        private readonly List<ProductionDataPart> _profitList;

        public IReadOnlyList<ProductionDataPart> ProfitList => _profitList;

        public ProduceResourcesSignal(List<ProductionDataPart> profitList)
        {
            _profitList = profitList;
        }
    }
}
