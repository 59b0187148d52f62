using BehaviourTreeCore.Nodes;

namespace BehaviourTreeCore
{
    /// <summary>
    /// The root of a tree: a fallback whose conditions, when one succeeds, stop the tick, and whose
    /// controls are tried in priority order until one does not fail.
    /// </summary>
    public class BehaviourTree : FallbackNode
    {
        public void AddControl(Node control)
        {
            Add(control);
        }
    }
}
