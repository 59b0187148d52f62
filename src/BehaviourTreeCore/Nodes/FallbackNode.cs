namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// Fails when every child fails; otherwise reports the first child that does not fail (Success,
    /// Running or Active), and the children after it are not ticked.
    /// </summary>
    public class FallbackNode : CompositeNode
    {
        protected override BehaviourTreeStatus OnTick()
        {
            return TickChildren(BehaviourTreeStatus.Failure);
        }
    }
}
