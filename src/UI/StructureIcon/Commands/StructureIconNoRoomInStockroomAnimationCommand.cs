/*
 * Plays a structure icon's no-room-in-stockroom animation. The controller must be a
 * StructureIconAnimatorController, or the cast throws.
 */
using DG.Tweening;

namespace UI.StructureIcon.Commands {
    public class StructureIconNoRoomInStockroomAnimationCommand : IconAnimationCommandBase {
        public StructureIconNoRoomInStockroomAnimationCommand(IconAnimatorController structureIconAnimatorController) : base(structureIconAnimatorController) { }
        
        protected override Sequence PlayAnimation() {
            return ((StructureIconAnimatorController)_iconAnimatorController).PlayNoRoomInStockroomAnimation();
        }
    }
}
