// Stand-in for Unity's AutoExposure effect: holds its settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class AutoExposure : PostProcessEffectSettings
    {
        public FloatParameter minLuminance = new FloatParameter();
        public FloatParameter maxLuminance = new FloatParameter();
        public FloatParameter keyValue = new FloatParameter { value = 1f };
    }
}
