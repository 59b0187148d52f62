// Stand-in for FMOD's MODE: flags for how a sound is created.
using System;

namespace FMOD
{
    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0x00000000,
        LOOP_NORMAL = 0x00000002,
        CREATECOMPRESSEDSAMPLE = 0x00000200,
        NONBLOCKING = 0x00010000
    }
}
