using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Player.Workers.WorkSystem;
using ScriptableObjectScripts;
using ScriptableObjectScripts.Radio;
using UnityEngine;

namespace Gameplay.Rebuilding.StateMachine.States
{
    /// <summary>
    /// State of a destroyed structure. Both Enter paths set HP to 0 and update the icon. Only the
    /// normal Enter also announces the loss on the workers radio for structures that were not
    /// generated, and refreshes the info panel.
    /// </summary>
    public class RuinedState : StructureState
    {
        private readonly Structure _structure;
        private readonly WorkersRadio _workersRadio;

        public override StructureStateType StateType => StructureStateType.Ruined;

        public RuinedState(Structure structure, WorkersRadio workersRadio)
        {
            _structure = structure;
            _workersRadio = workersRadio;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            _structure.Health.SetHp(0);
            if (_structure.StructureIcon != null)
                _structure.StructureIcon.OnStructureRuined();

            if (!_structure.IsGenerated)
            {
                _workersRadio.SayBuildingLost(_structure);
            }

            _structure.RefreshInfoPanelIfShowing();
        }

        /// <summary>
        /// This path skips the radio announcement and the panel refresh.
        /// </summary>
        public override void EnterSilently(StructureStateType previousState = StructureStateType.None)
        {
            _structure.Health.SetHp(0);
            if (_structure.StructureIcon != null)
                _structure.StructureIcon.OnStructureRuined();
        }

        public override void Exit(StructureStateType nextState) {}
    }
}
