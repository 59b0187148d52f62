/*
 * Icon animation for the no-path notification; it works with the base IconAnimatorController, so
 * IconAnimatorManager creates one for every manager.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands
{
    public class NoPathIconAnimationCommand : IconAnimationCommandBase
    {
        public NoPathIconAnimationCommand(IconAnimatorController iconAnimatorController) :
            base(iconAnimatorController)
        {
        }

        protected override Sequence PlayAnimation()
        {
            return _iconAnimatorController.PlayNoPathAnimation();
        }
    }
}
