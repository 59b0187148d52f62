/*
 * Puts a building into its demolished form. On entry it makes sure a draft exists, swaps in a
 * ruins material, disables the collider, POIs and decorations, and removes the building from the
 * map's stored data.
 */
using Gameplay.Buildings;
using MapEssentials;
using MapOperator.Runtime.Data.Dto;
using UnityEngine;
using Utilities;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingDemolishingState : DemolishingState
    {
        private Map _map;
        private readonly Building _building;
        public override StructureStateType StateType => StructureStateType.Demolishing;

        public BuildingDemolishingState(Building building, Map map)
        {
            _building = building;
            _map = map;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            base.Enter(previousState);
            // A building without a draft gets the abandoned-building draft, and only in that case
            // is its destruction component initialized.
            if (_building.Draft == null)
            {
                _building.Draft = StateMachineSharedData.GetAbandonBuildingDraft(_building);
                _building.BuildingDestruction.Initialize();
            }

            var ruinsMaterialCopy = new Material(ColorsMaterialsConfig.Instance.dictionaryColors.ruinsBuildingMaterial);
            _building.MeshRenderer.sharedMaterial = ruinsMaterialCopy;
            _building.Collider.enabled = false;
            _building.DeactivatePois();
            _building.DestroyDecorations();
            // TryGet guards the removal, so a building that is already absent from the map data is
            // skipped.
            if (_map.Data.TryGet(_building.ID, out OsmBuilding storedBuilding))
            {
                _map.Data.Remove(storedBuilding);
            }
        }

        public override void Exit(StructureStateType nextState)
        {
            // Leaving this state is logged as an error, and then the base exit runs.
            Debug.LogError("Exited demolished state, this is invalid");
            base.Exit(nextState);
        }
    }
}
