// Stand-in for Unity's AmbientOcclusion effect: holds its settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter radius = new FloatParameter { value = 0.25f };
    }
}
