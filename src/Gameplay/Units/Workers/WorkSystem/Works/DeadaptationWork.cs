/*
 * Disassembly job for a Building whose profit comes from the building's deadaptation yield rather
 * than a deconstruction yield.
 */
using Controllers;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public class DeadaptationWork : DisassembleWork
    {
        readonly Building _building;
        
        public DeadaptationWork(Building building, float timeToDeconstruct, int maxWorkers, ResourcesController resourcesController, ResourcesDataContainer resourcesDataContainer, SignalBus signalBus) : base(building, timeToDeconstruct, maxWorkers, resourcesController, signalBus)
        {
            _building = building;
        }

        public override void InitializeStructureProfit()
        {
            // Starts from empty when profit was filled before, so a second call replaces the
            // values instead of adding to them.
            if (_startingProfit.Count > 0)
            {
                _startingProfit.Clear();
                Profit.Clear();
            }

            foreach ((ResourceID resourceId, float profitValue) in _building.GetPossibleDeadaptationProfit())
            {
                AddProfit(resourceId, profitValue);
                _startingProfit.Add(resourceId, profitValue);
            }
        }

        /// <summary>
        /// Zenject factory taking the building, time and worker limit; the remaining constructor
        /// arguments come from the container.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Building, float, int, DeadaptationWork>
        {
                
        }
    }
}
