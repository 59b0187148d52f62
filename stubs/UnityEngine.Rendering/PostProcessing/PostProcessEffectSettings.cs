// Stand-in for Unity's PostProcessEffectSettings: the base of an effect's settings; nothing is drawn.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }
}
