/*
 * Rejects nearest-node candidates whose Area equals AreaToAvoid, unless AreaToAvoid is -1, and
 * otherwise defers to the base NNConstraint checks.
 */
using Pathfinding;

namespace MapEssentials.Generators
{
    public class AvoidAreaConstraint : NNConstraint
    {
        public int AreaToAvoid = -1;
        public override bool Suitable(GraphNode node)
        {
            if (AreaToAvoid != -1 && node.Area == AreaToAvoid)
            {
                return false;
            }

            return base.Suitable(node);
        }
    }
}
