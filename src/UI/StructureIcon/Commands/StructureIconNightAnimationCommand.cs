/*
 * Plays a structure icon's night animation. The controller must be a
 * StructureIconAnimatorController, or the cast throws.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands {
    public class StructureIconNightAnimationCommand : IconAnimationCommandBase {
        public StructureIconNightAnimationCommand(IconAnimatorController structureIconAnimatorController) : base(structureIconAnimatorController) {}

        protected override Sequence PlayAnimation() {
            return ((StructureIconAnimatorController)_iconAnimatorController).PlayNightIconAnimation();
        }
    }
}
