namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// Succeeds when every child succeeds; otherwise reports the first child that does not succeed
    /// (Failure, Running or Active), and the children after it are not ticked.
    /// </summary>
    public class SequenceNode : CompositeNode
    {
        protected override BehaviourTreeStatus OnTick()
        {
            return TickChildren(BehaviourTreeStatus.Success);
        }
    }
}
