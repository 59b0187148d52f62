// Stand-in for FMOD's Sound handle: there is no audio device, so a sound holds no data (no sub-sounds, zero length) and reports itself loaded.
using System;

namespace FMOD
{
    public struct Sound
    {
        public IntPtr handle;

        public Sound(IntPtr ptr)
        {
            handle = ptr;
        }

        public RESULT release()
        {
            handle = IntPtr.Zero;
            return RESULT.OK;
        }

        public RESULT getOpenState(out OPENSTATE openstate, out uint percentbuffered, out bool starving, out bool diskbusy)
        {
            openstate = OPENSTATE.READY;
            percentbuffered = 100;
            starving = false;
            diskbusy = false;
            return RESULT.OK;
        }

        public RESULT getNumSubSounds(out int numsubsounds)
        {
            numsubsounds = 0;
            return RESULT.OK;
        }

        public RESULT getSubSound(int index, out Sound subsound)
        {
            subsound = default;
            return RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getLength(out uint length, TIMEUNIT lengthtype)
        {
            length = 0;
            return RESULT.OK;
        }
    }
}
