// Stand-in for Unity's ColorGrading effect: holds its settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
        public FloatParameter contrast = new FloatParameter();
        public FloatParameter mixerBlueOutBlueIn = new FloatParameter { value = 100f };
    }
}
