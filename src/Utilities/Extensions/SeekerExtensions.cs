/*
 * Copies a Seeker's graph mask and tag settings onto a Path, another Seeker or a nearest-node
 * constraint, so searches made outside the seeker use the same graphs and tags.
 */
using Pathfinding;
using UnityEngine;

namespace Utilities.Extensions
{
    public static class SeekerExtensions
    {
        static public void SetSeekerParameters(this Path p, Seeker seeker)
        {
            // Any constraint already on the path is replaced before the seeker's graph mask is
            // applied to it.
            p.nnConstraint = NNConstraint.Default;
            p.nnConstraint.graphMask = seeker.graphMask;
            p.enabledTags = seeker.traversableTags;
            p.tagPenalties = seeker.tagPenalties;
        }

        static public void CopyParameters(this Seeker seeker, Seeker other)
        {
            seeker.traversableTags = other.traversableTags;
            seeker.tagPenalties = other.tagPenalties;
            seeker.graphMask = other.graphMask;
            // Only this method copies the traversal provider; SetSeekerParameters leaves it
            // untouched.
            seeker.traversalProvider = other.traversalProvider;
        }

        static public void SetSeekerConstraint(this NNConstraint constraint, Seeker seeker)
        {
            // Nearest-node lookups then return only walkable nodes whose tags the seeker can
            // traverse.
            constraint.constrainWalkability = true;
            constraint.graphMask = seeker.graphMask;
            constraint.constrainTags = true;
            constraint.tags = seeker.traversableTags;
        }
    }
}
