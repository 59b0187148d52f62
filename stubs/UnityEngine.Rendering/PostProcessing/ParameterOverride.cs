// Stand-in for Unity's post-processing ParameterOverride<T>: an effect setting's value.
namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride<T>
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }
}
