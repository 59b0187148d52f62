/*
 * Builds an extra adaptation onto a building as construction work. As progress rises, the
 * building's partial value and material adaptation move from the value captured at creation toward
 * the handler's target, and the adaptation icon shows the progress. Deleting unfinished work rolls
 * all of it back to that starting value.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public class ExtraAdaptationWork : ConstructableWork
    {
        private readonly Building _building;
        public float StartPartialValue { get; private set;}

        public ExtraAdaptationWork(Building building,  Dictionary<ResourceID, int> cost, float timeToConstruct, 
            StockroomsController stockroomsController, SignalBus signalBus) : base(building, cost, timeToConstruct, 
            stockroomsController, signalBus)
        {
            _building = building;
            SetStartPartialValue(_building.PartialBuildingHandler.CurrentPartialValue);
            OnProgressUpdated += HandleProgressUpdated;
        }

        private void HandleProgressUpdated(float progress)
        {
            // Linear blend: start 0.2, target 1 and progress 0.5 give 0.6, written to both the
            // partial handler and the material changer.
            var partialValue =  Mathf.Lerp(StartPartialValue, 
                _building.PartialBuildingHandler.TargetValue,
                progress);
            _building.PartialBuildingHandler.SetCurrentPartialValue(partialValue);
            _building.BuildingMaterialChanger.SetAdaptationValue(partialValue);
            _building.UpdateExtraAdaptationIconProgress(progress);
        }

        public override void DeleteWork()
        {
            // When the work is done, the used resources stay consumed and only the record is
            // cleared.
            if (IsDone)
            {
                UsedResources.Clear();
            }
            else
            {
                // The target is reset to the start value as well, so the building keeps no pending
                // adaptation.
                _building.PartialBuildingHandler.SetCurrentPartialValue(StartPartialValue);
                _building.PartialBuildingHandler.SetTargetValue(StartPartialValue);
                _building.BuildingMaterialChanger.SetAdaptationValue(StartPartialValue);
                
                foreach (KeyValuePair<ResourceID, int> usedResource in UsedResources)
                {
                    // Each used resource goes back into the structure's container as crates before
                    // the list is cleared.
                    Structure.ResourcesContainer.AddCrates(usedResource.Key, usedResource.Value);
                }

                UsedResources.Clear();
            }

            base.DeleteWork();
        }

        public void SetStartPartialValue(float startPartialValue) => StartPartialValue = startPartialValue;
    }
}
