/*
 * Wall piece with a 3D segment that links to up to two neighbouring walls.
 */
using MapOperator.Runtime.Utils.Geometry;

namespace Gameplay.Rebuilding.Walls
{
    public interface IWall
    {
        void UpdateSegment();
        
        Segment3 Segment { get; }

        /// <summary>
        /// Neighbours are settable, so walls form a chain that can be relinked on either side.
        /// </summary>
        IWall FirstNeighbour { get; set; }

        IWall SecondNeighbour { get; set; }
    }
}
