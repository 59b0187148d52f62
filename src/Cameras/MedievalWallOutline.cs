/*
 * Wall outline that ignores construction completion and hides the outline on every unhover,
 * whatever the wall's state.
 */
using Gameplay.Buildings;
using Gameplay.Rebuilding;

namespace Cameras
{
    public class MedievalWallOutline : StructureOutline
    {
        protected override void OnConstructed(Structure structure)
        {
            // ignore
        }

        public override void OnUnselect()
        {
            _isSelected = false;
            // An unfinished wall keeps its outline after unselect; only a finished wall hides it.
            if (!Structure.IsDone)
                return;
            
            DisableOutline();
            _isSelected = false;
        }

        protected override void DoUnhover()
        {
            DisableOutline();
        }
    }
}
