/*
 * Sets a structure's outline color from its state and from pointer interaction. Init subscribes to
 * the structure's state machine and turns the outline on. Later state changes to Completed apply
 * the build color, and Ruined hides the outline. Hover and select calls switch to the selected
 * color. While selected, state changes and hover calls are ignored, and OnUnselect rebuilds the
 * color from the structure's current condition. OnDestroy removes the subscription.
 */
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Research.UI;
using UnityEngine;
using GameCursorsManager = GameInput.CursorsManager;

namespace Cameras
{
    public class StructureOutline : BasicOutline
    {
        protected Structure Structure;
        /// <summary>
        /// Set by SetAsSelected and cleared only by OnUnselect. Hover handling and state-change
        /// handling both check it.
        /// </summary>
        protected bool _isSelected;

        /// <summary>
        /// Must run before any hover or unselect call, since those methods read Structure without a
        /// null check.
        /// </summary>
        public virtual void Init(Structure structure)
        {
            Structure = structure;
            Structure.StateMachine.OnStateChanged += OnStateChanged;
            EnableOutline();
        }

        private void OnDestroy()
        {
            if (Structure == null) return;     // Object was destroyed first (e.g. Scene change), nothing to unsubscribe from, so exit

            Structure.StateMachine.OnStateChanged -= OnStateChanged;
        }

        protected virtual void OnStateChanged(Structure structure)
        {
            // While selected, a state change leaves the selection color in place. OnUnselect later
            // derives the right color from IsRuined and IsDone.
            if (_isSelected) return;

            // State types other than Completed and Ruined leave the outline unchanged.
            switch (structure.StateMachine.CurrentState.StateType)
            {
                case StructureStateType.Completed:
                    OnConstructed(structure);
                    break;
                case StructureStateType.Ruined:
                    DisableOutline();
                    break;
            }
        }

        protected virtual void OnConstructed(Structure structure) => 
            SetAsBuild();

        /// <summary>
        /// Does not touch _isSelected, so later hover and state changes still apply.
        /// </summary>
        public void SetAsSelectingForHq()
        {
            SetColor((int)OutlineColor.BuildColor);
            EnableOutline();
        }

        public virtual void OnSelect() => 
            SetAsSelected();

        /// <summary>
        /// Ruined wins over unfinished. An unfinished structure gets the adaptation color, and a
        /// finished one goes back to the build color.
        /// </summary>
        public virtual void OnUnselect()
        {
            if (Structure.IsRuined)
            {
                DisableOutline();
            }
            else if (!Structure.IsDone)
            {
                SetAsAdaptationInProgress();
            }
            else
            {
                SetColor((int)OutlineColor.BuildColor);
            }

            _isSelected = false;
        }

        protected virtual void SetAsBuild() => 
            SetColor((int)OutlineColor.BuildColor);

        public virtual void SetAsSelected()
        {
            SetColor((int)OutlineColor.SelectedColor);
            _isSelected = true;
        }

        public virtual void SetAsAdaptationInProgress() => 
            SetColor((int)OutlineColor.AdaptationInProgrerssColor);

        public void SetColor(int colorValue) => 
            color = colorValue;


        /// <summary>
        /// Skipped when the cursor is empty, the research canvas is shown, the structure is
        /// selected or it is still being placed. Otherwise it highlights the structure and shows
        /// the selection ring if an icon exists.
        /// </summary>
        public virtual void OnMouseHover()
        {
            if (GameCursorsManager.IsCursorEmpty())
            {
                return;
            }

            if (ResearchCanvas.IsVisible)
            {
                return;
            }


            if (_isSelected)
            {
                return;
            }

            if (Structure.StateMachine.IsPlacing)
            {
                return;
            }
            
            DoHover();

            if (Structure.StructureIcon != null) 
                Structure.StructureIcon.ChangeSelectionRingVisibility(true);
        }

        protected virtual void DoHover()
        {
            EnableOutline();
            SetColor((int)OutlineColor.SelectedColor);
        }

        /// <summary>
        /// Uses the same guards as hover, except the placing check, so unhover still applies to a
        /// structure being placed.
        /// </summary>
        public virtual void OnMouseUnhover()
        {
            if (GameCursorsManager.IsCursorEmpty())
            {
                return;
            }

            if (ResearchCanvas.IsVisible)
            {
                return;
            }

            if (_isSelected)
            {
                return;
            }

            DoUnhover();
            
            if (Structure.StructureIcon != null) 
                Structure.StructureIcon.ChangeSelectionRingVisibility(false);
        }

        /// <summary>
        /// Follows the same color rule as OnUnselect but leaves the selection flag alone.
        /// </summary>
        protected virtual void DoUnhover()
        {
            if (Structure.IsRuined)
            {
                DisableOutline();
            }
            else if (!Structure.IsDone)
            {
                SetColor((int)OutlineColor.AdaptationInProgrerssColor);
            }
            else
            {
                SetColor((int)OutlineColor.BuildColor);
            }
        }
    }
}
