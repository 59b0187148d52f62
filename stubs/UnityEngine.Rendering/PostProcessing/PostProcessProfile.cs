// Stand-in for Unity's PostProcessProfile: the effect settings of a volume. No profile assets exist, so asking for an effect adds its default settings.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings effect in settings)
            {
                if (effect is T found)
                {
                    outSetting = found;
                    return true;
                }
            }

            outSetting = CreateInstance<T>();
            settings.Add(outSetting);
            return true;
        }
    }
}
