/*
 * Construction work that feeds build progress into the structure's health, so health rises as
 * building advances; instant completion jumps health straight to maximum.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public class BuildStructureWork : ConstructableWork
    {
        public BuildStructureWork(Structure structure, Dictionary<ResourceID, int> cost, 
            float timeToConstruct, StockroomsController stockroomsController, SignalBus signalBus) 
            : base(structure, cost, timeToConstruct, stockroomsController, signalBus)
        {
            OnProgressUpdated += SetHealthToStructure;
        }

        private void SetHealthToStructure(float newProgress)
        {
            // Only positive progress steps are passed on, so a zero or negative delta leaves
            // health unchanged.
            if (ProgressDelta > 0)
            {
                Structure.UpdateStructureHealthDuringBuilding(ProgressDelta);
            }
        }

        public override void BuildImmediately()
        {
            base.BuildImmediately();
            
            Structure.Health.SetMaxHealth();
        }
    }
}
