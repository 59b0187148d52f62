namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// A leaf that does something and reports how it went.
    /// </summary>
    public abstract class Action : Node
    {
    }
}
