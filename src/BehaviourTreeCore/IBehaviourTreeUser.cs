namespace BehaviourTreeCore
{
    /// <summary>
    /// Something driven by a behaviour tree.
    /// </summary>
    public interface IBehaviourTreeUser
    {
        BehaviourTree GetBehaviourTree();
    }
}
