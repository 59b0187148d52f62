namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// A behaviour tree node, ticked by its parent.
    /// </summary>
    public abstract class Node
    {
        public BehaviourTreeStatus Tick()
        {
            return OnTick();
        }

        protected abstract BehaviourTreeStatus OnTick();
    }
}
