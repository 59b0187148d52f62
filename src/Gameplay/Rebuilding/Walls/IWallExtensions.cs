/*
 * Links a wall segment to a neighbour by filling the first of its two neighbour slots that is
 * null. When both slots are taken the candidate is ignored. Only wallSegment is updated, so the
 * link is one-way.
 */
using Utilities.Extensions;

namespace Gameplay.Rebuilding.Walls
{
    public static class IWallExtensions
    {
        public static void AddNeighbour(this IWall wallSegment, IWall candidate)
        {
            if (wallSegment.FirstNeighbour.IsNull())
            {
                wallSegment.FirstNeighbour = candidate;
            }
            else if (wallSegment.SecondNeighbour.IsNull())
            {
                wallSegment.SecondNeighbour = candidate;
            }
        }
    }
}
