/*
 * Wall variant that caches its appearance as a WallAppearance, disables its outline in Awake, and
 * replaces the start-state setup with nothing.
 */
namespace Gameplay.Rebuilding.Walls
{
    public class MedievalWall : Wall
    {
        protected override void Awake()
        {
            base.Awake();
            _wallAppearance = structureApperance as WallAppearance;
            _wallAppearance.Outline.DisableOutline();
        }

        protected override void SetStartState()
        {
            
        }
    }
}
