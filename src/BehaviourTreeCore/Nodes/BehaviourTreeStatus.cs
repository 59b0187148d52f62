namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// What a node reports for a tick. Running and Active both mean not finished yet (Active: waiting
    /// on something outside the node).
    /// </summary>
    public enum BehaviourTreeStatus
    {
        Success,
        Failure,
        Running,
        Active
    }
}
