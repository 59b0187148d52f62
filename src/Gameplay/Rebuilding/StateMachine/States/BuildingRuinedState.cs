/*
 * Adds building visuals to the shared ruined state: abandoned capacity, crates from the drop
 * container, broken windows without reinforcement, zero adaptation and both element-style flags
 * false. It also refreshes an open info panel.
 */
using Gameplay.Buildings;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingRuinedState : RuinedState
    {
        private readonly Building _building;

        public BuildingRuinedState(Building building, ScriptableObjectScripts.Radio.WorkersRadio workersRadio) : base(
            building, workersRadio)
        {
            _building = building;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            base.Enter(previousState);
            StateMachineSharedData.SetAbandonedCapacityToBuilding();
            _building.AddCratesFromDropContainer();
            _building.BuildingMaterialChanger.BrokenWindowsSetter(true);
            _building.BuildingMaterialChanger.EnforcedWindowsSetter(false);
            _building.BuildingMaterialChanger.SetAdaptationValue(0f);
            _building.RefreshInfoPanelIfShowing();
            _building.SetBuildingElementsStyle(false, false);
        }

        public override void Exit(StructureStateType nextState)
        {
            // Exit only defers to the base state; the visual changes made on entry are not
            // reverted here.
            base.Exit(nextState);
        }
    }
}
