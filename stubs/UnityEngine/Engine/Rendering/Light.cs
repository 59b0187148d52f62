// Stand-in for Unity's Light: nothing is lit; holds its settings.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float shadowStrength { get; set; } = 1f;
        public float colorTemperature { get; set; } = 6570f;
        public LightShadows shadows { get; set; }
    }
}
