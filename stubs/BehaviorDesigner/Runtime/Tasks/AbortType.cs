// Stand-in for Behavior Designer's AbortType: which running tasks a composite's conditions may stop.
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum AbortType
    {
        None,
        Self,
        LowerPriority,
        Both
    }
}
