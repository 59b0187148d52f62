// Stand-in for Unity's post-processing FloatParameter: a float effect setting.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }
}
