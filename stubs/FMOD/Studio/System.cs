// Stand-in for FMOD Studio's System: events exist as device-less instances, but no banks are loaded, so audio-table entries are not found.
namespace FMOD.Studio
{
    public struct System
    {
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            return RESULT.OK;
        }

        public RESULT getSoundInfo(string key, out SOUND_INFO info)
        {
            info = default;
            return RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getEvent(string path, out EventDescription _event)
        {
            _event = default;
            return RESULT.OK;
        }
    }
}
