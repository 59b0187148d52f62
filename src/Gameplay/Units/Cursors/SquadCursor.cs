/*
 * Routes mouse-button releases for squad control. A release over a clickable object is forwarded
 * to that object. Over empty ground it moves the selected squads, but only for the button chosen
 * by SquadMoverInput.IsMoveSquadByRMB, so exactly one of the two buttons issues moves. Deselecting
 * the cursor resets it.
 */
using GameInput;
using GameInput.Interfaces;

namespace Gameplay.Units.Cursors
{
    public class SquadCursor : GameCursor, IResettableCursor
    {
        private IClickable _clickable;
        
        private readonly SquadsController _squadsController;

        public SquadsController SquadsController => _squadsController;

        public SquadCursor(SquadsController squadsController)
        {
            _squadsController = squadsController;
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            base.OnPressedPrimary();
            
            // A primary release held longer than HoldTimeForClick counts as a hold, not a click,
            // and is ignored after the base call.
            if (holdTime > HoldTimeForClick) return;

            _clickable = GetClickableObjectUnderPoint;

            if(_clickable != null)
                _clickable.OnReleasedPrimary(this);
            else if(!SquadMoverInput.IsMoveSquadByRMB)
                _squadsController.MoveSelected();
        }

        public override void OnReleasedSecondary(float holdTime)
        {
            base.OnReleasedSecondary(holdTime);

            // Unlike the primary button, no hold-time check applies here, so any secondary release
            // is handled.
            _clickable = GetClickableObjectUnderPoint;

            if(_clickable != null)
                _clickable.OnReleasedSecondary(this);
            else if(SquadMoverInput.IsMoveSquadByRMB)
                _squadsController.MoveSelected();
        }

        public override void OnDeselected(ICursor newCursor)
        {
            base.OnDeselected(newCursor);
            
            Reset();
        }

        public void Reset() { }
    }
}
