// Stand-in for FMOD Studio's VCA: a volume control of the mixer; with no audio device, setting it has no effect.
namespace FMOD.Studio
{
    public struct VCA
    {
        public RESULT setVolume(float volume)
        {
            return RESULT.OK;
        }
    }
}
