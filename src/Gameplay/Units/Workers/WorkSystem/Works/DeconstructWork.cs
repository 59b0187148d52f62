/*
 * Disassembly job for any Structure, with two paths: a building gets a nearness radius from its
 * foundation, while any other structure keeps its profit in step with its health until work
 * starts. For non-buildings, StartWork also counts existing damage as progress already made.
 */
using System;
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
    public class DeconstructWork : DisassembleWork
    {
        public DeconstructWork(Structure structure, float timeToDeconstruct, int maxWorkers, ResourcesController resourcesController, ResourcesDataContainer resourcesDataContainer, SignalBus signalBus) : base(structure, timeToDeconstruct, maxWorkers, resourcesController, signalBus)
        {
            if (structure is Building building)
            {
                // Workers count as near within the foundation polygon's circumradius.
                NearDistance = building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.GetCircumradius();
            }
            else
            {
                // Profit is recomputed on each health change until StartWork or
                // ClearStartingProfit unsubscribes.
                Structure.Health.OnHealthUpdated += InitializeStructureProfit;
            }
        }

        public override void InitializeStructureProfit()
        {
            if (_startingProfit.Count > 0)
            {
                _startingProfit.Clear();
                Profit.Clear();
            }

            foreach ((ResourceID resourceId, float profitValue) in Structure.GetPossibleDeconstructionProfit())
            {
                AddProfit(resourceId, profitValue);
                _startingProfit.Add(resourceId, profitValue);
            }
        }

        public override void StartWork()
        {
            if (Structure is not Building)
            {
                Structure.Health.OnHealthUpdated -= InitializeStructureProfit;
                // Damage counts as work already done, e.g. 25% health gives Progress 0.75 and 0.75
                // of TimeToDeconstruct already spent.
                Progress = 1f - Structure.Health.GetHealthAmount01();
                SetTimeDeconstructing(Progress * TimeToDeconstruct);
            }

            base.StartWork();
        }

        public override void ClearStartingProfit()
        {
            Structure.Health.OnHealthUpdated -= InitializeStructureProfit;
            base.ClearStartingProfit();
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Structure, float, int, DeconstructWork>
        {
                
        }
    }
}
