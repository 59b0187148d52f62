/*
 * Plays a structure icon's missing-resource animation for the resource set by SetResource, which
 * should be called before Play. The controller is expected to be a
 * StructureIconAnimatorController.
 */
using DG.Tweening;
using Gameplay.GameResources;

namespace UI.StructureIcon.Commands {
    public class StructureIconNoResourcesAnimationCommand : IconAnimationCommandBase {
        private ResourceID _resource;

        public StructureIconNoResourcesAnimationCommand(IconAnimatorController iconAnimatorController) : base(
            iconAnimatorController) {
        }

        public void SetResource(ResourceID resource) {
            _resource = resource;
        }

        protected override Sequence PlayAnimation() {
            return (_iconAnimatorController as StructureIconAnimatorController).PlayNoResourcesIconAnimation(_resource);
        }
    }
}
