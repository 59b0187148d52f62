namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// A leaf that succeeds when Met holds and fails otherwise.
    /// </summary>
    public abstract class Condition : Node
    {
        protected abstract bool Met();

        protected sealed override BehaviourTreeStatus OnTick()
        {
            return Met() ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Failure;
        }
    }
}
