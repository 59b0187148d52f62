/*
 * Repairs a structure as construction work, giving back health in step with progress.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Rebuilding;
using Gameplay.GameResources;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public class RepairStructureWork : ConstructableWork
    {
        public float StartHealthDiff { get; private set; }
        
        public RepairStructureWork(Structure structure, Dictionary<ResourceID, int> cost, float timeToConstruct,
            StockroomsController stockroomsController, SignalBus signalBus) : base(structure, cost,
            timeToConstruct,
            stockroomsController, signalBus)
        {
            // The missing share of health when the work is made. Each gain in progress adds that
            // share times the gain: at 40% health the share is 0.6, and progress from 0.2 to 0.5
            // adds 0.18.
            SetStartHealthDiff(1 - structure.Health.GetHealthAmount01());
            OnProgressUpdated += SetHealthToStructure;
            Restart(true);
        }

        private void SetHealthToStructure(float newProgress)
        {
            // Drops in progress are ignored, so repair only adds health.
            if (PreviousProgress < newProgress)
            {
                float diff = newProgress - PreviousProgress;
                Structure.UpdateStructureHealthDuringBuilding(diff * StartHealthDiff);
            }
        }

        public void SetStartHealthDiff(float value) => StartHealthDiff = value;
    }
}
