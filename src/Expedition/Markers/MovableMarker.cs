/*
 * Before the base update each frame, re-reads its target's world position and converts it into a
 * grid offset.
 */
namespace Expedition.Markers
{
    public class MovableMarker : DefaultMarker
    {
        protected override void LateUpdate()
        {
            Offset = ExpeditionGrid.WorldPositionToGridPosition(Data.Target.position);
            base.LateUpdate();
        }
    }
}
