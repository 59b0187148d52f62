/*
 * Drives the outline of a building from its structure state, its selection and mouse hover, using
 * the base class's disabled, built, adaptation-in-progress and selected looks. State changes and
 * unhover both leave the outline alone while the shared _isSelected flag is set. OnUnselect clears
 * that flag and then picks a look from the building's flags. OnMouseUnhover picks its look the
 * same way, except that it also counts extra adapting and deadapting as in progress.
 */
using Gameplay.Buildings;
using Gameplay.Rebuilding.StateMachine;

namespace Cameras
{
    public class BuildingOutline : StructureOutline
    {
        protected override void OnStateChanged(Gameplay.Rebuilding.Structure structure)
        {
            // While selected, the selected look is kept; OnUnselect recomputes the look from the
            // building's flags instead.
            if (_isSelected) 
                return;

            var building = (Building)structure;
            // Ruined, rubble, abandoned and demolishing states hide the outline, deconstructing
            // and completed show the built look, and both adaptation states show progress.
            // Constructing, repairing and placing keep whatever outline is already showing.
            switch (structure.StateMachine.CurrentState.StateType)
            {
                case StructureStateType.Abandoned:
                    DisableOutline();
                    break;
                case StructureStateType.Ruined:
                    DisableOutline();
                    break;
                case StructureStateType.Rubble:
                    DisableOutline();
                    break;
                case StructureStateType.Demolishing:
                    DisableOutline();
                    break;
                case StructureStateType.Deconstructing:
                    SetAsBuild();
                    break;
                case StructureStateType.Completed:
                    SetAsBuild();
                    break;
                case StructureStateType.ExtraAdapting:
                case StructureStateType.Deadaptation:
                    SetAsAdaptationInProgress();
                    break;
                case StructureStateType.Constructing:
                case StructureStateType.Repairing:
                case StructureStateType.Placing:
                    break;
            }
        }

        public override void OnSelect()
        {
            // Non-building structures and ruined buildings never get the selected outline.
            var building = Structure as Building;
            if (building == null) 
                return;
            if (building.IsRuined)
                return;

            EnableOutline();
            SetAsSelected();
        }

        public override void OnUnselect()
        {
            var building = Structure as Building;
            if (building == null) 
                return;
            
            _isSelected = false;

            // Checks run in priority order. For example, a finished building that is repairing
            // gets the adaptation-in-progress look, because that branch is tested before IsDone.
            if (building.IsRuined)
            {
                DisableOutline();
            }
            else if (building.IsAdapting || building.IsRepairing)
            {
                SetAsAdaptationInProgress();
            }
            else if (Structure.IsDone)
            {
                SetAsBuild();
            }
            else if (building.BuildingDestruction.IsDeconstructing)
            {
                SetAsAdaptationInProgress();
            }
            else
            {
                DisableOutline();
            }
        }

        public override void OnMouseHover()
        {
            if (Structure is not Building)
                return;

            // The outline is enabled before the base hover runs, so the hover look is visible.
            EnableOutline();
            base.OnMouseHover();
        }

        public override void OnMouseUnhover()
        {
            var building = Structure as Building;
            if (building == null)
                return;

            // With an empty cursor or the adapt-HQ cursor, the hover outline stays on and the
            // icon's selection ring is not hidden.
            if (GameInput.CursorsManager.IsCursorEmpty())
                return;

            if (GameInput.CursorsManager.CurrentCursor is UI.StartAdaptHqCursor)
                return;

            if (_isSelected) 
                return;

            if (building.IsRuined)
            {
                DisableOutline();
            }
            else if (building.IsAdapting 
                     || building.IsRepairing 
                     || building.IsExtraAdapting
                     || building.IsDeadapting)
            {
                SetAsAdaptationInProgress();
            }
            else if (Structure.IsDone)
            {
                SetAsBuild();
            }
            else if (building.BuildingDestruction.IsDeconstructing)
            {
                SetAsAdaptationInProgress();
            }
            else
            {
                DisableOutline();
            }

            // After the outline is restored, the icon's selection ring is hidden whenever the
            // structure has an icon.
            if (Structure.StructureIcon != null)
            {
                Structure.StructureIcon.ChangeSelectionRingVisibility(false);
            }
        }

        protected override void SetAsBuild()
        {
            // Turns the outline back on before applying the look, so a state that resolves to this
            // look also becomes visible after DisableOutline.
            EnableOutline();
            base.SetAsBuild();
        }

        public override void SetAsAdaptationInProgress()
        {
            EnableOutline();
            base.SetAsAdaptationInProgress();
        }
    }
}
