// Stand-in for Behavior Designer's BehaviorTree component.
namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : Behavior
    {
    }
}
