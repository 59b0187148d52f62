// Stand-in for Behavior Designer's SharedVariable: a named value shared between tasks and trees.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }

        public abstract object GetValue();

        public abstract void SetValue(object value);
    }
}
