// Stand-in for Behavior Designer's SharedVariable<T>: a shared variable holding a value of type T.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable<T> : SharedVariable
    {
        public virtual T Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            Value = (T)value;
        }
    }
}
