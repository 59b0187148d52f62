/*
 * Plays an area-work icon's no-assigned-workers animation. The controller must be an
 * AreaWorkAnimatorController, or the cast throws.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands {
    public class AreaWorkIconNoWorkersAnimationCommand : IconAnimationCommandBase {
        public AreaWorkIconNoWorkersAnimationCommand(IconAnimatorController areaWorkIconAnimatorController) : base(areaWorkIconAnimatorController) {
        }

        protected override Sequence PlayAnimation() {
            return ((AreaWorkAnimatorController)_iconAnimatorController).PlayNoAssignedWorkersIconAnimation();
        }
    }
}
