// Stand-in for Unity's AudioMixerGroup: a mixer channel that sources send to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
