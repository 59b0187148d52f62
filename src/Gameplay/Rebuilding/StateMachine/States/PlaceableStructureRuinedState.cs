/*
 * Ruined state for placeable structures. Normal entry shows the ruined view, plays the ruin
 * animation and destroys generated structures; silent entry only shows the view. Exit hides the
 * view and destroys the structure when the next state is Empty.
 */
using Gameplay.Buildings;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class PlaceableStructureRuinedState : RuinedState
    {
        private readonly PlaceableStructure _placeableStructure;
        private readonly Controllers.RuinedAnimationController _ruinedAnimationController;

        public PlaceableStructureRuinedState(
            PlaceableStructure placeableStructure,
            Controllers.RuinedAnimationController ruinedAnimationController,
            ScriptableObjectScripts.Radio.WorkersRadio workersRadio) :
            base(placeableStructure, workersRadio)
        {
            _placeableStructure = placeableStructure;
            _ruinedAnimationController = ruinedAnimationController;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            base.Enter(previousState);
            _placeableStructure.ShowRuinedView();
            _ruinedAnimationController.ShowAnimFor(_placeableStructure);
            // Generated structures are destroyed right after the animation is requested; other
            // structures remain in the ruined view.
            if (_placeableStructure.IsGenerated)
            {
                _placeableStructure.DestroyStructure();
            }
        }

        /// <summary>
        /// Silent entry skips both the animation and the destruction of generated structures.
        /// </summary>
        public override void EnterSilently(StructureStateType previousState = StructureStateType.None)
        {
            base.EnterSilently(previousState);
            _placeableStructure.ShowRuinedView();
        }

        public override void Exit(StructureStateType nextState)
        {
            base.Exit(nextState);
            _placeableStructure.HideRuinedView();
            if (nextState == StructureStateType.Empty)
            {
                _placeableStructure.DestroyStructure();
            }
        }
    }
}
