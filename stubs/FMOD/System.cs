// Stand-in for FMOD's core System: creates sound handles; with no audio device they carry no data.
using System;
using System.Threading;

namespace FMOD
{
    public struct System
    {
        private static long _lastHandle;

        public RESULT createSound(string name, MODE mode, out Sound sound)
        {
            sound = new Sound(new IntPtr(Interlocked.Increment(ref _lastHandle)));
            return RESULT.OK;
        }

        public RESULT createSound(IntPtr name_or_data, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
        {
            return createSound(string.Empty, mode, out sound);
        }
    }
}
