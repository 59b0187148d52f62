/*
 * Queued icon animation that plays the area-work night sequence; its constructor only takes an
 * AreaWorkAnimatorController, which is what the downcast in PlayAnimation relies on.
 */
using DG.Tweening;
using UnityEngine;

namespace UI.StructureIcon.Commands
{
    public class AreaWorkIconNightAnimationCommand : IconAnimationCommandBase
    {
        public AreaWorkIconNightAnimationCommand(AreaWorkAnimatorController areaWorkIconAnimatorController) :
            base(areaWorkIconAnimatorController)
        {
        }

        protected override Sequence PlayAnimation()
        {
            return ((AreaWorkAnimatorController)_iconAnimatorController).PlayNightIconAnimation();
        }
    }
}
