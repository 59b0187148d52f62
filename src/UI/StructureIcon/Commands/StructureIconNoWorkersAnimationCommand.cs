/*
 * Plays a structure icon's no-assigned-workers animation. The controller must be a
 * StructureIconAnimatorController, or the cast throws.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands {
    public class StructureIconNoWorkersAnimationCommand : IconAnimationCommandBase {
        public StructureIconNoWorkersAnimationCommand(IconAnimatorController structureIconAnimatorController) :
            base(structureIconAnimatorController) { }

        protected override Sequence PlayAnimation() {
            return ((StructureIconAnimatorController)_iconAnimatorController).PlayNoAssignedWorkersIconAnimation();
        }
    }
}
