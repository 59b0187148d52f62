// Stand-in for Behavior Designer's BehaviorTreeReference: a task that runs the external trees it holds.
namespace BehaviorDesigner.Runtime.Tasks
{
    public class BehaviorTreeReference : Action
    {
        public ExternalBehavior[] externalBehaviors;

        public virtual ExternalBehavior[] GetExternalBehaviors()
        {
            return externalBehaviors;
        }
    }
}
