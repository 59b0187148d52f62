// Stand-in for A* Pathfinding's NNConstraint: which nodes a nearest-node query may return.
namespace Pathfinding
{
    public class NNConstraint
    {
        public GraphMask graphMask = GraphMask.everything;
        public bool constrainArea;
        public int area = -1;
        public bool constrainWalkability = true;
        public bool walkable = true;
        public bool constrainTags = true;
        public int tags = -1;
        /// <summary>
        /// Nothing in these stubs reads constrainDistance, so nearest-node queries have no distance
        /// limit, unlike the library.
        /// </summary>
        public bool constrainDistance = true;

        public static NNConstraint Default => new NNConstraint();

        public static NNConstraint None => new NNConstraint
        {
            constrainWalkability = false,
            constrainTags = false,
            constrainDistance = false
        };

        public static NNConstraint Walkable => new NNConstraint
        {
            constrainTags = false,
            constrainDistance = false
        };

        public virtual bool SuitableGraph(int graphIndex, NavGraph graph)
        {
            return graphMask.Contains(graphIndex);
        }

        public virtual bool Suitable(GraphNode node)
        {
            if (constrainWalkability && node.Walkable != walkable)
            {
                return false;
            }

            if (constrainArea && area >= 0 && node.Area != area)
            {
                return false;
            }

            return !constrainTags || ((tags >> (int)node.Tag) & 1) != 0;
        }
    }
}
